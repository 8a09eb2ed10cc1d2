/*
 * File transaction for the configuration stores kept in one directory, FilePath combined with
 * fileName. The skip-directive store and the web config store are each created on first access
 * through their properties, and any access, even a read, adds that store to Commit and Rollback.
 * Commit creates the directory if missing and commits only the stores that were created; Rollback
 * undoes them and deletes the directory only when this transaction created it.
 */
using System.IO;
using FileTransactions;
using SkipDirectives;
using SkipRules;
using WebDeployment.Store;

namespace pb
{
    internal class ConfigFileTransaction : FileTransaction
    {
        private string fileName;
        private SkipDirectiveCollection applicationHostStore;
        private sh.WebConfigFile webConfigStore;
        private ParameterStore store;
        /// <summary>
        /// Set by Commit only when it had to create the directory, so that Rollback removes nothing
        /// that existed before.
        /// </summary>
        private bool createdDirectory;

        public ConfigFileTransaction(ParameterStore store, string filePath, string fileName)
            : base(filePath)
        {
            this.fileName = fileName;
            this.store = store;
        }

        private string TargetDirectory
        {
            // Path.Combine returns fileName alone when fileName is rooted; otherwise, for example,
            // "site" and "cfg" give "site" joined with "cfg".
            get { return Path.Combine(FilePath, fileName); }
        }

        public SkipDirectiveCollection ApplicationHostStore
        {
            get
            {
                if (applicationHostStore == null)
                {
                    applicationHostStore = new SkipDirectiveCollection(store, TargetDirectory);
                }
                return applicationHostStore;
            }
        }

        public sh.WebConfigFile WebConfigStore
        {
            get
            {
                if (webConfigStore == null)
                {
                    webConfigStore = new sh.WebConfigFile(store, TargetDirectory);
                }
                return webConfigStore;
            }
        }

        public void SetAppHostValue(string name, string match, string replacement)
        {
            ApplicationHostStore.ApplyReplacements(name, match, replacement);
        }

        public void AddApplicationHostItem(SkipDirectiveSet item)
        {
            ApplicationHostStore.Add(item);
        }

        public void ReplaceWebItem(wp.ParameterEntry entry)
        {
            string existing;
            // When a value already exists under entry.Name, Remove is called with the new entry
            // before Add puts it in.
            if (WebConfigStore.TryGetValue(entry.Name, out existing))
            {
                WebConfigStore.Remove(entry);
            }
            WebConfigStore.Add(entry);
        }

        public bool TryGetWebValue(string name, out string value)
        {
            // Even this read creates the web config store, which then takes part in Commit.
            return WebConfigStore.TryGetValue(name, out value);
        }

        public bool TryGetWebItem(string name, out wp.ParameterEntry entry)
        {
            return WebConfigStore.TryGetItem(name, out entry);
        }

        public void RemoveWebItem(wp.ParameterEntry entry)
        {
            WebConfigStore.RemoveEntry(entry);
        }

        public void SetWebValue(string name, string value)
        {
            WebConfigStore.SetEntryValue(name, value);
        }

        internal override void Commit()
        {
            // Makes sure the directory exists before either store commits.
            if (!kr.DirectoryAccess.Exists(TargetDirectory))
            {
                createdDirectory = true;
                kr.DirectoryAccess.Create(TargetDirectory);
            }
            if (applicationHostStore != null)
            {
                applicationHostStore.Commit();
            }
            if (webConfigStore != null)
            {
                webConfigStore.Commit();
            }
        }

        /// <summary>
        /// Stores are rolled back before the directory is removed. The directory is deleted
        /// recursively only if Commit created it.
        /// </summary>
        internal override void Rollback()
        {
            if (applicationHostStore != null)
            {
                applicationHostStore.Rollback();
            }
            if (webConfigStore != null)
            {
                webConfigStore.Rollback();
            }
            if (createdDirectory)
            {
                kr.DirectoryAccess.Delete(TargetDirectory, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The stores are disposed and set to null, so a Rollback or Commit after Dispose no
            // longer touches them.
            if (disposing)
            {
                if (applicationHostStore != null)
                {
                    applicationHostStore.Dispose();
                    applicationHostStore = null;
                }
                if (webConfigStore != null)
                {
                    webConfigStore.Dispose();
                    webConfigStore = null;
                }
            }
            base.Dispose(disposing);
        }

        public override bool IsCommitted
        {
            get
            {
                // Counts as committed when either created store reports committed; a transaction
                // that never touched a store is never committed.
                if (applicationHostStore != null && applicationHostStore.IsCommitted)
                {
                    return true;
                }
                if (webConfigStore != null && webConfigStore.IsCommitted)
                {
                    return true;
                }
                return false;
            }
            // The setter ignores its value, because the state comes from the stores.
            internal set
            {
            }
        }
    }
}
