/*
 * A setting whose value is always a string, with its name and provider supplied by the caller. Its
 * display texts come from fixed resources and do not change with the name.
 */
using ach;
using Deployment.Resources;

namespace ConnectionStrings3
{
    internal class ConnectionStringSetting : DeploymentSetting
    {
        internal const string ConnectionStringName = "connectionString";

        internal ConnectionStringSetting(string settingName, string providerName) : base(settingName, providerName)
        {
        }

        public override System.Type ValueType
        {
            get { return typeof(string); }
        }

        public override string DisplayName
        {
            get { return StringResources.DbConnectionStringSettingInfoDescription; }
        }

        public override string Description
        {
            get { return StringResources.DbConnectionStringSettingInfoFriendlyName; }
        }
    }
}
