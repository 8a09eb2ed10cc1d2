using AppPools;
using Deployment.Session;
using SettingsCollections;

namespace ct
{
    /// <summary>
    /// The createApp object: the web server application at a path (the site's name with the path
    /// below it), keyed by that path. It reports the pool of the application the path lies in
    /// (applicationPool), whether the path is an application itself (appExists) and the pool
    /// settings: those given on the provider, else the ones the application's pool has. Added, or
    /// updated where the path is no application yet, it creates the application; deleted, it
    /// removes it. Without a path (the source of a sync) it reports only the given settings.
    /// </summary>
    internal abstract class RuleApplicationHandler : acp.ProviderBase
    {
        private readonly SettingsCollection _settings;
        private readonly string _applicationPath;

        protected RuleApplicationHandler(SettingsCollection settings, string applicationPath, DeploymentContext context)
            : base(context)
        {
            _settings = settings;
            _applicationPath = applicationPath;
        }

        public override string ProviderName
        {
            get { return "createApp"; }
        }

        /// <summary>
        /// The source's application that this one stands for within an iisApp, whose key it then
        /// reports, so that the two are matched.
        /// </summary>
        internal fy.SyncItem Counterpart { get; set; }

        public string ApplicationPath
        {
            get { return _applicationPath; }
        }

        /// <summary>
        /// The changes written at the end of the sync.
        /// </summary>
        protected abn.ArchiveOptions Provider
        {
            get { return Context.ConnectionState; }
        }

        protected abstract string GetClosestApplicationPoolName(out bool simple);

        protected abstract void CreateApplication();

        protected abstract void DeleteApplication();

        protected abstract string GetAppPoolSettingFromApplication(string appPoolProperty);

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("path", Counterpart != null ? Counterpart.KeyAttribute.GetValue<string>() : _applicationPath ?? string.Empty, pe.AttributeKind.Key);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            bool hasPath = _applicationPath != null;
            if (hasPath)
            {
                bool exists;
                writer.Add(new nb.AttributeData("applicationPool", GetClosestApplicationPoolName(out exists)));
                writer.Add(new nb.AttributeData("appExists", exists.ToString()));
            }
            foreach (string name in AppPoolSetting.SettingNames)
            {
                object given = _settings[name].Value;
                string value = given != null ? given.ToString() : hasPath ? GetAppPoolSettingFromApplication(name) : null;
                if (!string.IsNullOrEmpty(value))
                {
                    writer.Add(new nb.AttributeData(name, value));
                }
            }
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            if (!whatIf)
            {
                CreateApplication();
            }
        }

        public override void Update(fy.SyncItem source, bool whatIf)
        {
            bool exists;
            GetClosestApplicationPoolName(out exists);
            if (!exists)
            {
                Add(source, whatIf);
            }
        }

        /// <summary>
        /// An object a link brought along with the source's application (its pool), made here
        /// unless the destination has it already.
        /// </summary>
        public override acp.ProviderBase AddChild(fy.SyncItem source, int position, bool whatIf)
        {
            Deployment.Settings.ProviderSettings settings = new Deployment.Settings.ProviderSettings(source.Name);
            settings.Path = source.KeyAttribute.GetValue<string>();
            Providers4.ProviderInfo info = new Providers4.ProviderInfo(settings);
            acp.ProviderBase child = info.Application.CreateProvider(info, Context);
            return fy.SyncItem.Create(child, (fy.SyncItem)null).Exists ? null : child;
        }

        public override void Delete(bool whatIf)
        {
            if (!whatIf)
            {
                DeleteApplication();
            }
        }
    }
}
