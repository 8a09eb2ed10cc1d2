using System;

namespace oo
{
    /// <summary>
    /// A true/false setting of a provider (dontUseCommandExe, skipInvalid, isAppRoot ...).
    /// </summary>
    [Serializable]
    internal class ProviderSettingBase : ach.DeploymentSetting
    {
        private readonly bool _isRootOnly;

        protected ProviderSettingBase(string name, string providerName)
            : base(name, providerName)
        {
        }

        internal ProviderSettingBase(string name, string providerName, bool isRootOnly)
            : base(name, providerName)
        {
            _isRootOnly = isRootOnly;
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
            get { return _isRootOnly; }
        }
    }
}
