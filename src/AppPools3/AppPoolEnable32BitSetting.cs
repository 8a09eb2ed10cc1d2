/*
 * Describes an application pool's enable32BitAppOnWin64 attribute as a provider setting, giving
 * its current value and the values it may take. The current value comes from the target's
 * "Enable32Bit" setting. The allowed values are built once per instance. "true" is offered only
 * when the process runs as 64-bit or as 32-bit under WOW on 64-bit Windows.
 */
using System;
using System.Collections.Generic;
using Deployment.Session;
using Providers4;

namespace AppPools3
{
    /// <summary>
    /// node provider for ApplicationPool Enable32BitAppOnWin64 setting
    /// </summary>
    internal class AppPoolEnable32BitSetting : lb.ProviderBase
    {

        internal const string AppPoolEnable32BitKey = "appPoolEnable32Bit";

        internal AppPoolEnable32BitSetting(ProviderInfo providerInfo, DeploymentContext context)
            : base(providerInfo, context)
        {

        }

        public override string ProviderName
        {
            get { return AppPoolEnable32BitKey; }
        }

        protected override string ConfigAttributeName
        {
            get { return "enable32BitAppOnWin64"; }
        }

        protected override string CurrentValue
        {
            get
            {
                // A target without this setting counts as false.
                bool bEnable = Info.Target.GetSettingValue<bool>("Enable32Bit", false);

                // bool.ToString yields "True" or "False". These still match the lowercase keys of
                // AllowedValues because that dictionary ignores case.
                return bEnable.ToString();
            }
        }

        Dictionary<string, string> _validValues;

        protected override System.Collections.Generic.Dictionary<string, string> AllowedValues
        {
            get
            {
                if (_validValues == null)
                {
                    _validValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    _validValues["false"] = "false";
                    
                    if (abs.RuntimeEnvironment.Is64Bit || abs.RuntimeEnvironment.IsWow32OnWin64)
                    {
                        _validValues["true"] = "true";
                    }

                }
                return _validValues;
            }
        }
    }
}
