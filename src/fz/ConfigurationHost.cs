using System;
using System.Collections.Generic;
using System.IO;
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
        private readonly ServerConfiguration.ConfigurationPaths _paths;
        private AppHostAdmin.AdminManager _admin;

        private ConfigurationHost(ServerConfiguration.ConfigurationPaths paths)
        {
            _paths = paths;
        }

        private bool _changed;

        /// <summary>
        /// The admin manager over the file, made on first use; any change to its document is
        /// written by the next commit.
        /// </summary>
        private AppHostAdmin.AdminManager Manager
        {
            get
            {
                if (_admin == null)
                {
                    _admin = new AppHostAdmin.AdminManager(_paths.ApplicationHostConfigPath, _paths.SchemaPath);
                    _admin.Document.NodeInserted += (sender, e) => _changed = true;
                    _admin.Document.NodeChanged += (sender, e) => _changed = true;
                    _admin.Document.NodeRemoved += (sender, e) => _changed = true;
                }
                return _admin;
            }
        }

        /// <summary>
        /// Whether the web server's configuration file is there.
        /// </summary>
        public bool IsAvailable
        {
            get { return File.Exists(_paths.ApplicationHostConfigPath); }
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
                host = new ConfigurationHost(context.Credentials);
                // The sync's end commits what its objects and rules changed.
                context.ConnectionState.Add(host);
                context.SetValue(ContextKey, host);
            }
            return host;
        }

        public aac.IAdminManager AdminManager
        {
            get { return Manager; }
        }

        /// <summary>
        /// The configuration document (applicationHost.config, whatever the path below
        /// MACHINE/WEBROOT/APPHOST).
        /// </summary>
        public ConfigurationDocument OpenDocument(string path)
        {
            return new ConfigurationDocument(Manager);
        }

        /// <summary>
        /// The sections the configuration declares, as group/section paths.
        /// </summary>
        public IEnumerable<string> SectionPaths
        {
            get { return Manager.SectionPaths; }
        }

        /// <summary>
        /// The sections the schema defines that the configuration does not declare: their
        /// declarations may be added.
        /// </summary>
        public string[] BlockedSectionPaths
        {
            get { return Manager.SchemaSectionPaths.Except(Manager.SectionPaths, StringComparer.OrdinalIgnoreCase).ToArray(); }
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
            if (_changed)
            {
                Manager.Save();
                _changed = false;
            }
        }

        public void Dispose()
        {
        }
    }
}
