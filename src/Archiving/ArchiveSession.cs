namespace Archiving
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Xml;
    using abn;
    using acd;
    using d;
    using Deployment.Settings2;
    using ErrorTracing;
    using FileStreams;
    using kd;
    using kr;
    using RegistrySecurity;
    using Services.CommitOps;

    /// <summary>
    /// Holds the data of a deployment archive and writes it to the archive folder when it has changed.
    /// </summary>
    internal class ArchiveSession : ArchiveSessionBase, IDisposable
    {
        private DeploymentContext archive;
        /// <summary>
        /// Xml document holding the archive data
        /// </summary>
        private XmlDocument archiveData;

        /// <summary>
        /// Force Saving of Xml
        /// </summary>
        private bool forceSave;

        /// <summary>
        /// Initializes a new instance of the ArchiveSession class.
        /// <param name="archive">Archive object related to the file being used</param>
        /// <param name="archiveData">Xml Doc containing data within the file</param>
        /// <param name="create">Whether to create this archive if none exists.</param>
        /// </summary>
        public ArchiveSession(DeploymentContext archive, XmlDocument archiveData, bool create)
            : this(archive, archiveData, create, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ArchiveSession class.
        /// <param name="archive">Archive object related to the file being used</param>
        /// <param name="archiveData">Xml Doc containing data within the file</param>
        /// <param name="create">Whether to create this archive if none exists.</param>
        /// <param name="forceSave">For a new archive for them to be serialized to disk</param>
        /// </summary>
        public ArchiveSession(DeploymentContext archive, XmlDocument archiveData, bool create, bool forceSave)
        {
            this.archive = archive;
            this.archiveData = archiveData;
            // All three node events mark the session dirty, so any insert, edit or removal in the
            // document makes the next CommitChanges write to disk.
            this.archiveData.NodeInserted += new XmlNodeChangedEventHandler(this.OnXmlNodeChanged);
            this.archiveData.NodeChanged += new XmlNodeChangedEventHandler(this.OnXmlNodeChanged);
            this.archiveData.NodeRemoved += new XmlNodeChangedEventHandler(this.OnXmlNodeChanged);
            this.forceSave = forceSave;

            // Create secured directory if it doesn't exist
            if (create)
            {
                if (!DirectoryAccess.Exists(this.archive.Path))
                {
                    DirectoryAccess.Create(this.archive.Path);
                }
                if (jc.RuntimeContext.IsNonWindowsPlatform) return;

                // If the archive was just created, secure it to admins only
                RegistryAccessSecurity dirSecurity = new RegistryAccessSecurity();
                // This replaces the folder's access rules with an administrators-only descriptor;
                // the current user is added to it next, so the process can still reach its own
                // archive.
                dirSecurity.SetSecurityDescriptorSddlForm("D:PAI(A;;FA;;;BA)(A;OICIIO;FA;;;BA)");

                // The current user's rule inherits to subfolders and files, so everything written
                // later under the archive folder carries it too.
                FileAccessRule stRule = new FileAccessRule(
                        WindowsIdentity.GetCurrent().User,
                        FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow);

                dirSecurity.AddRule(stRule);

                // A caller without the right to change access rules still gets a working folder.
                // The failure is only logged, and the folder keeps whatever rules it already had.
                try
                {
                    DirectoryAccess.SetAccessControl(this.archive.Path, dirSecurity);
                }
                catch (PrivilegeNotHeldException ex)
                {
                    ErrorTraceException exP = new ErrorTraceException(ex);
                    archive.LogSource.Log(exP);
                }
                catch (UnauthorizedAccessException ex)
                {
                    ErrorTraceException exU = new ErrorTraceException(ex);
                    archive.LogSource.Log(exU);
                }
            }
        }

        /// <summary>
        /// Commits changes to the config store
        /// </summary>
        /// <param name="context">The package which contains configuration files</param>
        public void CommitChanges(ArchiveOptions context)
        {
            // Nothing is written unless a node event fired or the caller forced a save, so an
            // unchanged archive never touches the folder.
            if (this.forceSave)
            {
                // The resolver attributes are written into the document before it is saved, so
                // they land in archive.xml. This edit itself raises node events, which leaves
                // forceSave true.
                SettingsElement.WriteResolverAttributes(this.archiveData, this.archive.Resolver);

                // FileMode.Create truncates any existing file, so each commit fully replaces
                // archive.xml rather than appending to it.
                using (Stream stream = FileStreamFactory.OpenFile(Path.Combine(this.archive.Path, "archive.xml"), FileMode.Create))
                {
                    using (XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
                    {
                        writer.Formatting = Formatting.Indented;
                        this.archiveData.Save(writer);
                    }
                }

                if (this.archive.ManagedSystemInfo != null)
                {
                    using (Stream stream = FileStreamFactory.OpenFile(Path.Combine(this.archive.Path, "systemInfo.xml"), FileMode.Create))
                    {
                        using (XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
                        {
                            writer.Formatting = Formatting.Indented;
                            // The navigator is moved to the root first so WriteSubtree emits the
                            // whole system-info document, wherever an earlier reader left it.
                            this.archive.ManagedSystemInfo.MoveToRoot();
                            this.archive.ManagedSystemInfo.WriteSubtree(writer);
                        }
                    }
                }

                string path = Path.Combine(this.archive.Path, "parameters.xml");
                // When the parameters are null or empty, parameters.xml is deleted rather than
                // written, so a stale file from an earlier commit cannot remain.
                if (null != this.archive.ManagedParameters && this.archive.ManagedParameters.Count > 0)
                {
                    using (Stream stream = FileStreamFactory.OpenFile(path, FileMode.Create))
                    {
                        using (XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
                        {
                            writer.Formatting = Formatting.Indented;
                            this.archive.ManagedParameters.CreateNavigator().WriteSubtree(writer);
                        }
                    }
                }
                else
                {
                    // Cleanup if we don't have any parameters.
                    FileOperations.DeleteFile(path);
                }
            }
        }

        /// <summary>
        /// If update occurs in the config, we are committing those changes
        /// </summary>
        /// <param name="sender">The object originating the event</param>
        /// <param name="args">Information about the event</param>
        public void OnXmlNodeChanged(object sender, XmlNodeChangedEventArgs args)
        {
            // The flag is never reset after a commit, so once set, every later CommitChanges
            // writes again.
            this.forceSave = true;
        }

        /// <summary>
        /// Disposes the underlying archive context.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The field is cleared before Dispose is called on the context, so a second
                // Dispose of the session does nothing.
                DeploymentContext context = this.archive;
                this.archive = null;
                if (context != null)
                {
                    context.Dispose();
                }
            }
            finally
            {
                GC.SuppressFinalize(this);
            }
        }
    }
}
