using System.Collections.Generic;
using acp;
using Deployment.DorvoDex;
using Deployment.Resources;
using Deployment.Session;
using Kinds;
using Providers4;

namespace Deployment.Database
{
    /// <summary>
    /// The dbDacFx provider: a .dacpac file (a rooted path), or a SQL Server database that DacFx
    /// extracts a .dacpac from or deploys one into (a connection string).
    /// </summary>
    [mr.Provider]
    internal class DacFxProvider : yb.ProviderBase
    {
        internal const string ProviderName = "dbDacFx";

        /// <summary>
        /// The command lines of dorvodex run out of process: an extract ({0} the connection
        /// string, {1} the source's settings, {2} the .dacpac written), and a deploy ({0} the
        /// .dacpac, {1} the connection string, the destination's settings after it); -serialize
        /// makes dorvodex write its trace and results as serialized result elements.
        /// </summary>
        internal const string DacpacArgsTemplate = "-serialize -verb:sync -source:dbDacFx=\"{0}\"{1} -dest:dbDacFx=\"{2}\"";
        internal const string DorvodexArgsTemplate = "-serialize -verb:sync -source:dbDacFx=\"{0}\" -dest:dbDacFx=\"{1}\"";

        public override string Name
        {
            get { return ProviderName; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameSqlDacPac; }
        }

        public override string DisplayName
        {
            get { return StringResources.SqlDacPacProviderDescription; }
        }

        public override string SiteName
        {
            get { return "Data Source=.;Initial Catalog=database;Integrated Security=true"; }
        }

        /// <summary>
        /// Its own settings, then DacFx's deploy options (each bool or enum option a setting of
        /// its name), listed by dorvodex out of process on a runtime older than 4.
        /// </summary>
        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            List<ach.DeploymentSetting> settings = new List<ach.DeploymentSetting>
            {
                new CommandTimeoutSettings.CommandTimeoutSetting(Name),
                new oo.ProviderSettingBase("dropDestinationDatabase", Name, false),
                new oo.ProviderSettingBase("includeData", Name, false),
                new EnumSettings.EnumValuesSetting("dacpacAction", Name, typeof(Kind2), false)
            };
            SetCollections.SetCollection<string> added = new SetCollections.SetCollection<string>(System.StringComparer.OrdinalIgnoreCase);
            settings.ForEach(s => added.Add(s.Name));
            try
            {
                if (DorvoDexExecutor.IsLegacyRuntime)
                {
                    DorvoDexExecutor.LoadProviders(added, settings, Name, false);
                }
                else
                {
                    DorvoDexExecutor.CollectProperties(yx.EnvironmentInfo.PublishOptionsType, tv.ScriptingOptionSets.PublishMethodParameters, settings, added, Name, false);
                }
            }
            catch (Deployment2.DeploymentErrorException)
            {
                // Without DacFx only the provider's own settings: a sync then fails as DacFx
                // missing.
            }
            return settings.ToArray();
        }

        /// <summary>
        /// The object has no path below its sync's root: it is matched by its key alone.
        /// </summary>
        protected override ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            return new DorvoDexDatabaseProvider(info, context, null, DacpacArgsTemplate, DorvodexArgsTemplate);
        }
    }
}
