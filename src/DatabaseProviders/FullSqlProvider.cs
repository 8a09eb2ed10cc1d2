using System.Collections.Generic;
using acp;
using Deployment.Resources;
using Deployment.Session;
using mr;
using Providers4;

namespace DatabaseProviders
{
    /// <summary>
    /// The dbFullSql provider: a SQL script file (a rooted path), a SQL CE file (Data
    /// Source=file.sdf) or a SQL Server database, as Deploy.DatabaseProviders.DatabaseProviderBase
    /// tells them apart.
    /// </summary>
    [Provider]
    internal class FullSqlProvider : DatabaseProviderBase
    {
        public override string Name
        {
            get { return Deploy.DatabaseProviders.DatabaseProviderBase.FullSqlProviderName; }
        }

        protected override string PathAttributeName
        {
            get { return Deploy.DatabaseProviders.DatabaseProviderBase.PathKey; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameSqlDb; }
        }

        public override string DisplayName
        {
            get { return StringResources.SqlDatabaseProviderDescription; }
        }

        public override string SiteName
        {
            get { return "Data Source=.;Initial Catalog=database;Integrated Security=true"; }
        }

        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            List<ach.DeploymentSetting> settings = new List<ach.DeploymentSetting>(base.GetSupportedSettings());
            settings.Add(new oo.ProviderSettingBase("dropDestinationDatabase", Name, false));
            // What a server database's script takes (SqlScripting.SqlScriptGenerator), then SMO's
            // scripting options, each bool or enum option a setting of its name.
            settings.Add(new si.StringSetting("objectList", Name));
            settings.Add(new oo.ProviderSettingBase("scriptDropsFirst", Name, false));
            settings.Add(new oo.ProviderSettingBase("scriptDrops", Name, false));
            settings.Add(new oo.ProviderSettingBase("copyAllObjects", Name, false));
            settings.Add(new si.StringSetting("targetDatabaseEngineType", Name));
            SetCollections.SetCollection<string> added = new SetCollections.SetCollection<string>(System.StringComparer.OrdinalIgnoreCase);
            settings.ForEach(s => added.Add(s.Name));
            try
            {
                Deployment.DorvoDex.DorvoDexExecutor.CollectProperties(yx.EnvironmentInfo.ScriptingOptionsType, tv.ScriptingOptionSets.SmoScriptingOptions, settings, added, Name, false);
            }
            catch (Deployment2.DeploymentErrorException)
            {
                // Without SMO only the settings above: a server database's script then fails.
            }
            return settings.ToArray();
        }

        protected override ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            return Deploy.DatabaseProviders.DatabaseProviderBase.CreateProvider(info, context);
        }
    }
}
