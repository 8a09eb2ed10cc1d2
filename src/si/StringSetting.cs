using System;

namespace si
{
    /// <summary>
    /// A plain string setting of a provider (includeData, transacted, includeSchema ...).
    /// </summary>
    [Serializable]
    internal class StringSetting : ach.DeploymentSetting
    {
        internal StringSetting(string name, string providerName)
            : base(name, providerName)
        {
        }

        internal StringSetting(string name, string providerName, bool readOnly)
            : this(name, providerName)
        {
            DoAllDependsOnCheck = readOnly;
        }

        public override Type ValueType
        {
            get { return typeof(string); }
        }
    }
}
