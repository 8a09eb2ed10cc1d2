using System;
using System.Collections.Generic;
using System.Linq;
using abn;
using Deployment.Session;
using Services.CommitOps;

namespace fz
{
    /// <summary>
    /// The web server's configuration as a sync reaches it: the admin manager and the document
    /// over the applicationHost.config file and the schema folder that the context's
    /// configuration paths name, one a context, and the commit that writes their changes.
    /// </summary>
    internal class ConfigurationHost : ArchiveSessionBase
    {
        private const string ContextKey = "fz.ConfigurationHost";
        private readonly AppHostAdmin.AdminManager _manager;

        private ConfigurationHost(AppHostAdmin.AdminManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// The context's host, made on first use. The admin objects are the stand-in over the
        /// file (stubs/AppHostAdmin): no COM activation is tried.
        /// </summary>
        internal static ConfigurationHost GetInstance(DeploymentContext context)
        {
            ConfigurationHost host = (ConfigurationHost)context.GetValue(ContextKey);
            if (host == null)
            {
                ServerConfiguration.ConfigurationPaths paths = context.Credentials;
                host = new ConfigurationHost(new AppHostAdmin.AdminManager(paths.ApplicationHostConfigPath, paths.SchemaPath));
                context.SetValue(ContextKey, host);
            }
            return host;
        }

        public aac.aok AdminManager
        {
            get { return _manager; }
        }

        /// <summary>
        /// The configuration document (applicationHost.config, whatever the path below
        /// MACHINE/WEBROOT/APPHOST).
        /// </summary>
        public ConfigurationDocument OpenDocument(string path)
        {
            return new ConfigurationDocument(_manager);
        }

        /// <summary>
        /// The sections the configuration declares, as group/section paths.
        /// </summary>
        public IEnumerable<string> SectionPaths
        {
            get { return _manager.SectionPaths; }
        }

        /// <summary>
        /// The sections the schema defines that the configuration does not declare: their
        /// declarations may be added.
        /// </summary>
        public string[] BlockedSectionPaths
        {
            get { return _manager.SchemaSectionPaths.Except(_manager.SectionPaths, StringComparer.OrdinalIgnoreCase).ToArray(); }
        }

        /// <summary>
        /// The path of a section or section group declaration (its name after those of the
        /// section groups above it), or of a section itself (its name).
        /// </summary>
        internal static string GetConfigSectionPath(fy.SyncItem item)
        {
            string name = item.KeyAttribute.GetValue<string>();
            if (item.Parent != null && item.Parent.Name == "sectionGroup")
            {
                return GetConfigSectionPath(item.Parent) + "/" + name;
            }
            return name;
        }

        /// <summary>
        /// The declared section a section's content stands for: its name.
        /// </summary>
        internal static string GetDeclarativePathFromObject(fy.SyncItem item)
        {
            return item.KeyAttribute.GetValue<string>();
        }

        /// <summary>
        /// Writes the configuration's changes to its file.
        /// </summary>
        public void CommitChanges(ArchiveOptions options)
        {
            _manager.Save();
        }

        public void Dispose()
        {
        }
    }
}
