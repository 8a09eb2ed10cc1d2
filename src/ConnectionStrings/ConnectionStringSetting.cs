/*
 * Declares the createDBConnectionString setting, whose value is a connection string checked by
 * parsing. A flag given at construction picks which database parser validates the string.
 */
using System;

namespace ConnectionStrings
{
    /// @exclude 
    [Serializable]
    internal class ConnectionStringSetting : ach.DeploymentSetting
    {
        private bool elevated;

        /// @exclude 
        public ConnectionStringSetting(bool elev, string descrip)
            : base("createDBConnectionString", descrip)
        {
            elevated = elev;
        }

        /// @exclude 
        public override string DisplayName
        {
            get { return Deployment.Resources.StringResources.CreateDBConnectionStringDescription; }
        }

        /// @exclude 
        public override Type ValueType
        {
            get { return typeof(string); }
        }

        /// @exclude 
        public override object Validate(object value)
        {
            // Null passes through unchecked.
            if (value == null) return null;

            string settingValStr = value.ToString();

            // Each branch parses the string by building an object and then discards it, so a
            // malformed string fails through whatever exception the parser throws.
            if (elevated)
            {
                MySqlProviders3.MySqlDatabaseProvider.CreateBuilder(settingValStr);
            }
            else
            {
                new SqlDatabases.SqlDatabaseProvider(settingValStr, false);
            }

            // A string that parses without error is returned unchanged.
            return settingValStr;
        }

        public override string Description
        {
            get { return Deployment.Resources.StringResources.FriendlyNameCreateDBConnectionString; }
        }
    }
}
