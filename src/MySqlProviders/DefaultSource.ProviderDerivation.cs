/*
 * Declares the dbMySql database provider. It names its key attribute path, builds a MySqlSource on
 * each use, and offers the base provider's settings plus an includeSchema string setting.
 */
using System.Collections.Generic;
using ach;
using acp;
using DatabaseProviders;
using Deployment.Resources;
using Deployment.Session;
using mr;
using ow;
using Providers4;
using si;

namespace MySqlProviders
{
    [Provider]
    internal class MySqlProvider : DatabaseProviderBase
    {
        public const string MySqlTypeName = "dbMySql";

        public override string Name
        {
            get { return MySqlTypeName; }
        }

        protected override string PathAttributeName
        {
            get { return "path"; }
        }

        protected override ProviderBase Create(ProviderInfo pContext, DeploymentContext pobjMergeManager)
        {
            // Each call returns a new MySqlSource bound to the given provider info and deployment
            // context.
            return new MySqlSource(pContext, pobjMergeManager);
        }

        public override DeploymentSetting[] GetSupportedSettings()
        {
            // The base array is copied into a list, so adding includeSchema leaves the base result
            // as it was. The new setting is tied to this provider's name, dbMySql.
            List<DeploymentSetting> providerSettings = new List<DeploymentSetting>(base.GetSupportedSettings());
            providerSettings.Add(new StringSetting("includeSchema", Name));

            return providerSettings.ToArray();
        }

        public override string DisplayName
        {
            get { return StringResources.MySqlDatabaseProviderDescription; }
        }

        public override string SiteName
        {
            // Returns a fixed connection string in Server/Database/Uid/Pwd form that points at
            // localhost.
            get { return "Server=localhost;Database=Test;Uid=userName;Pwd=password;"; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameMySqlProvider; }
        }
    }
}
