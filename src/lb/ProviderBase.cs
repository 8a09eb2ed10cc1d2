using System.Collections.Generic;
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace lb
{
    /// <summary>
    /// One attribute of an application pool as a synced object, keyed by the pool's name (the
    /// path): appPoolNetFx (managedRuntimeVersion), appPoolPipeline (managedPipelineMode),
    /// appPoolEnable32Bit (enable32BitAppOnWin64). Its value is the one its setting gives, in the
    /// spelling AllowedValues holds for it; a value not allowed is an error. Added or updated, it
    /// writes that value into the pool.
    /// </summary>
    internal abstract class ProviderBase : acp.ProviderBase
    {
        protected ProviderBase(ProviderInfo info, DeploymentContext context)
            : base(info, context)
        {
        }

        protected abstract string ConfigAttributeName { get; }

        protected abstract string CurrentValue { get; }

        protected abstract Dictionary<string, string> AllowedValues { get; }

        private string Value
        {
            get
            {
                string value;
                if (!AllowedValues.TryGetValue(CurrentValue, out value))
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(StringResources.InvalidValueForSetting, CurrentValue, ProviderName);
                }
                return value;
            }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("path", Info.Name, pe.AttributeKind.Key);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            writer.Add(new nb.AttributeData(ConfigAttributeName, Value));
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            string value = Value;
            if (!whatIf)
            {
                zl.AppPoolManager.Get(Info.Name, Context, false).SetAppPoolProperty(ConfigAttributeName, value);
                Context.ConnectionState.Add(fz.ConfigurationHost.GetInstance(Context));
            }
        }
    }
}
