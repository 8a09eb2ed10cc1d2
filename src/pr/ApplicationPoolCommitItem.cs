/*
 * Collects application and application pool changes for one deployment context and applies them in
 * a single commit. The static entry points find or create the one commit item stored in the
 * context under "ApplicationWrapperCommitItem", which is registered with the archive once, on
 * first use. CommitChanges then applies the changes under a lock shared by all instances:
 * deletions first, then creations, then pool properties, then the configuration host commit unless
 * first configuration mode applies.
 */
using System;
using System.Collections.Generic;
using App.IisVersions;
using Deployment.Session;
using SettingPairs;


namespace pr
{
    internal class ApplicationPoolCommitItem : Services.CommitOps.ArchiveSessionBase, IDisposable
    {
        private string siteName;
        private Dictionary<string, rm.PersistableWrapper> wrappers;
        private DeploymentContext context;

        public static void AddApplication(string appPath, DeploymentContext context, abn.ArchiveOptions archive)
        {
            GetCommitItem(context, archive).AddNewApplication(appPath);
        }

        public static void RemoveApplication(string appPath, DeploymentContext context, abn.ArchiveOptions archive)
        {
            GetCommitItem(context, archive).AddRemovedApplication(appPath);
        }

        public static void SetAppPoolProperty(string siteName, string poolName, NameValuePair property, DeploymentContext context, abn.ArchiveOptions archive) {
            GetCommitItem(context, archive).SetAppPoolProperty(siteName, poolName, property);
        }

        /// <summary>
        /// Returns the same item for every call with the same context. The archive is used only
        /// when the item is first created, so later calls with another archive still return the
        /// item registered with the first one.
        /// </summary>
        private static ApplicationPoolCommitItem GetCommitItem(DeploymentContext context,
                                                               abn.ArchiveOptions archive)
        {
            // The direct cast throws InvalidCastException if the context holds a value of another
            // type under this key.
            ApplicationPoolCommitItem commitItem = (ApplicationPoolCommitItem)context.GetValue("ApplicationWrapperCommitItem");
            if (commitItem == null)
            {
                commitItem = new ApplicationPoolCommitItem(context);
                archive.Add(commitItem);
                context.SetValue("ApplicationWrapperCommitItem", commitItem);
            }

            return commitItem;
        }

        /// <summary>
        /// Pool names are matched without regard to case, so "Pool1" and "pool1" share one wrapper.
        /// </summary>
        private Dictionary<string, rm.PersistableWrapper> Wrappers
        {
            get
            {
                if (wrappers == null)
                {
                    wrappers = new Dictionary<string, rm.PersistableWrapper>(StringComparer.OrdinalIgnoreCase);
                }
                return wrappers;
            }
        }

        private List<string> removedApplications = new List<string>();

        private List<string> newApplications = new List<string>();

        private ApplicationPoolCommitItem(DeploymentContext context) {
            this.context = context;
        }

        private void SetAppPoolProperty(string siteName, string poolName, NameValuePair property) {
            // The site name is kept from the first call that supplies one. For example, calls with
            // site "A" and then "B" leave siteName as "A".
            if (String.IsNullOrEmpty(this.siteName))
            {
                this.siteName = siteName;
            }

            rm.PersistableWrapper wrapper;
            // A pool that already has a wrapper gets the property added through ChangeProp, and a
            // new pool gets a wrapper seeded with this property.
            if (Wrappers.TryGetValue(poolName, out wrapper)) 
            {
                // simple case - we already have an item for this pool
                wrapper.ChangeProp(property);
                return;
            }

            Wrappers.Add(poolName, new rm.PersistableWrapper(property));
        }

        private void AddNewApplication(string appPath)
        {
            // Duplicates are not filtered, so a path added twice is created twice at commit.
            newApplications.Add(appPath);
        }

        private void AddRemovedApplication(string appPath)
        {
            removedApplications.Add(appPath);
        }

        /// <summary>
        /// Chooses the label and path for the diagnostics scope: the first removed application,
        /// then the first new one, both labelled "createApp", and otherwise the site name with the
        /// first pool key. For example, with removed "/app1" and new "/app2" it gives ("createApp",
        /// "/app1"). It returns false only when nothing was recorded.
        /// </summary>
        private bool TryGetFirstOperation(out string operation, out string path)
        {
            if (removedApplications.Count > 0)
            {
                operation = "createApp";
                path = removedApplications[0];
                return true;
            }

            if (newApplications.Count > 0)
            {
                operation = "createApp";
                path = newApplications[0];
                return true;
            }

            // The loop only takes the first entry in dictionary order.
            foreach (KeyValuePair<string, rm.PersistableWrapper> entry in Wrappers)
            {
                operation = siteName;
                path = entry.Key;
                return true;
            }

            operation = null;
            path = null;
            return false;
        }

        public void CommitChanges(abn.ArchiveOptions archive)
        {
            string operation, path;
            if (!TryGetFirstOperation(out operation, out path))
            {
                // With nothing recorded, the commit returns without taking the lock or committing
                // the configuration host.
                return;
            }

            // SyncObject is static, so commits from every context run one at a time.
            lock (SyncObject)
            {
                using (IDisposable scope = hh.DiagnosticsSettings.BeginScope(Context.IsSilent, operation, path, Context.Tracer))
                {
                    foreach (string appPath in removedApplications)
                    {
                        zl.AppPoolManager.Get(appPath, Context, false).DeleteApplication();
                    }

                    foreach (string appPath in newApplications)
                    {
                        zl.AppPoolManager.Get(appPath, Context, false).CreateApplication();
                    }

                    foreach (KeyValuePair<string, rm.PersistableWrapper> entry in Wrappers)
                    {
                        zl.AppPoolManager manager = zl.AppPoolManager.Get(entry.Key, Context, false);
                        foreach (NameValuePair property in entry.Value.Properties)
                        {
                            manager.SetAppPoolProperty(property.Name, property.Value);
                        }
                    }

                    // The configuration host is committed only when
                    // IisVersionChecks.IsFirstConfigMode is false for the context's credentials.
                    if (!IisVersionChecks.IsFirstConfigMode(Context.Credentials))
                    {
                        fz.ConfigurationHost.GetInstance(Context).CommitChanges(archive);
                    }
                }
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        private DeploymentContext Context
        {
            get
            {
                return context;
            }
        }

        private static object SyncObject = new object();
    }
}
