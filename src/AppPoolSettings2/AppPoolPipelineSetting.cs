/*
 * Describes the application pool pipeline-mode setting through the members it overrides from
 * ProviderBase: the provider name, the configuration attribute managedPipelineMode, the target's
 * current mode as text, and the values a setting may take.
 */
using System;
using System.Collections.Generic;
using Deployment.Session;
using lb;
using Providers4;
using qv;

namespace AppPoolSettings2
{
    class AppPoolPipelineSetting : ProviderBase
    {
        /// <summary>
        /// Returned by ProviderName and usable by other code to refer to this setting.
        /// </summary>
        internal const string PipelineModeName = @"appPoolPipeline";
        Dictionary<string, string> _offlineNames;

        internal AppPoolPipelineSetting(ProviderInfo providerInfo, DeploymentContext context)
            : base(providerInfo, context)
        {
        }

        public override string ProviderName
        {
            get
            {
                return AppPoolPipelineSetting.PipelineModeName;
            }
        }

        protected override string ConfigAttributeName
        {
            get
            {
                return @"managedPipelineMode";
            }
        }

        protected override string CurrentValue
        {
            get
            {
                // Integrated is passed as the default for the PipelineMode setting, and the enum
                // value is then turned into its name.
                PipelineMode pipelineMode = Info.Target.GetSettingValue<PipelineMode>("PipelineMode", PipelineMode.Integrated);
                return pipelineMode.ToString();
            }
        }

        protected override Dictionary<string, string> AllowedValues
        {
            get
            {
                // Built on first read and cached in the field; the map ignores case, so "classic"
                // finds the canonical "Classic".
                if (_offlineNames == null)
                {
                    _offlineNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    _offlineNames[@"Integrated"] = @"Integrated";
                    _offlineNames[@"Classic"] = @"Classic";
                }

                return _offlineNames;
            }
        }
    }
}
