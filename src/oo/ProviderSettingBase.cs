using System;

namespace oo
{
    /// <summary>
    /// A true/false setting of a provider (dontUseCommandExe, skipInvalid, isAppRoot ...).
    /// </summary>
    [Serializable]
    internal abstract class ProviderSettingBase : ach.DeploymentSetting
    {
        protected ProviderSettingBase(string name, string providerName)
            : base(name, providerName)
        {
        }

        public override Type ValueType
        {
            get { return typeof(bool); }
        }

        /// <summary>
        /// True when the setting applies only to the root object of the provider.
        /// </summary>
        public virtual bool IsRootOnly
        {
            get { return false; }
        }
    }
}
