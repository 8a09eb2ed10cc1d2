using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Archiving;
using Deployment.Session;
using Deployment.Settings;
using Deployment.Settings2;
using DeploymentProviders;
using Providers4;
using XmlUtilities;

namespace wf
{
    /// <summary>
    /// An archive folder: a package's content as a folder. archive.xml names the objects it holds
    /// (as a package's manifest does), systemInfo.xml and parameters.xml sit beside it, and each
    /// object's content is stored under Content followed by its path ("D/Content/tmp/a" for
    /// "/tmp/a"). The stored objects are read and written as the folders and files they are, each
    /// an entry named by its place ("Child1", "Child2" ...), so that the folder synced back out
    /// matches its destination as a package does. Like a package it takes any source.
    /// </summary>
    internal class ArchiveObject : ks.XmlConfigProvider
    {
        private readonly string _path;
        private readonly XmlDocument _archiveData = new XmlDocument();
        private readonly dk.ObjectResolverCollection _resolvers = new dk.ObjectResolverCollection();
        private SettingsElement _root;
        private kd.DeploymentContext _archive;

        public ArchiveObject(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context, Archive.ArchiveDirProvider.ArchiveDirKey, new List<ProviderEntry>())
        {
            _path = path;
            _archiveData.XmlResolver = null;
            string archiveFile = System.IO.Path.Combine(path, "archive.xml");
            if (File.Exists(archiveFile))
            {
                using (XmlReader reader = XmlReader.Create(archiveFile, XmlHelper.CreateSafeReaderSettings()))
                {
                    _archiveData.Load(reader);
                }
                foreach (SettingsElement entry in Root.Children)
                {
                    string providerName;
                    string entryPath;
                    if (entry.TryGetProviderName(out providerName, out entryPath))
                    {
                        AddEntry(CreateEntry(providerName, entryPath));
                    }
                }
            }
        }

        private SettingsElement Root
        {
            get
            {
                if (_root == null)
                {
                    _root = new SettingsElement(_archiveData.DocumentElement, EncryptionProvider.Create(Context.ServerName), _resolvers);
                }
                return _root;
            }
        }

        /// <summary>
        /// The kind of the object the archive holds, as archive.xml's root element names it
        /// ("DorvoDex.dirPath" for a folder), so that it syncs back out to the same kind; archiveDir
        /// while it is empty.
        /// </summary>
        public override string ProviderName
        {
            get { return _archiveData.DocumentElement != null ? _archiveData.DocumentElement.Name : base.ProviderName; }
        }

        /// <summary>
        /// The archive stands for whatever it is synced with.
        /// </summary>
        public override bool IsVirtual
        {
            get { return true; }
        }

        /// <summary>
        /// Stores a new object: names it in archive.xml and returns the folder or file that holds
        /// its content. The archive's session, which writes archive.xml, systemInfo.xml and
        /// parameters.xml, is committed at the end of the sync.
        /// </summary>
        public override acp.ProviderBase AddChild(fy.SyncItem source, int position, bool whatIf)
        {
            string entryPath = source.KeyAttribute.GetValue<string>();
            if (!whatIf)
            {
                if (_archive == null)
                {
                    _archive = new kd.DeploymentContext(_path, Context, _resolvers);
                    if (_archiveData.DocumentElement == null)
                    {
                        _archiveData.AppendChild(_archiveData.CreateElement(source.Parent != null ? source.Parent.Name : Archive.ArchiveDirProvider.ArchiveDirKey));
                    }
                    Context.ConnectionState.Add(new ArchiveSession(_archive, _archiveData, true, true));
                }
                Root.AddProviderChild(source.Name, entryPath, position, source.LinkName);
                _resolvers.UpdateResolver(source);
                if (_archive.ManagedSystemInfo == null)
                {
                    _archive.ManagedSystemInfo = (XPathNavigator)source.Invoke("GetSystemInfo", new object[0]);
                }
            }
            return AddEntry(CreateEntry(source.Name, entryPath));
        }

        /// <summary>
        /// The object of the given kind whose content is stored under Content for the path: a
        /// drive's colon becomes "_C", as in a package's entry names.
        /// </summary>
        private ProviderSettings CreateEntry(string providerName, string entryPath)
        {
            ProviderSettings settings = new ProviderSettings(providerName);
            settings.Path = System.IO.Path.Combine(System.IO.Path.Combine(_path, "Content"), entryPath.Replace(":", "_C").TrimStart('/', '\\'));
            return settings;
        }
    }
}
