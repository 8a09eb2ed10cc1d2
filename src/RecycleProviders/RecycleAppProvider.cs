/*
 * Provider that recycles the application pool of the application named by Info.Name. GetAttributes
 * describes the item with isDest, recycleMode and, where possible, the pool name and pool info.
 * Add and Update both recycle through an AppPoolManager that is opened lazily for the application.
 * The mode and timeout come from the target's settings.
 */
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace RecycleProviders
{
    internal class RecycleAppProvider : acp.ProviderBase
    {
        internal const string RecycleAppName = "recycleApp";

        internal const string PathAttributeName = "path";
        internal const string RecycleModeAttributeName = "recycleMode";
        internal const string AppPoolAttributeName = "appPool";

        internal const int ShortWaitMs = 2000;  // 2 seconds
        internal const int MediumWaitMs = 5000;  // 5 seconds
        internal const int LongWaitMs = 10000;    // 10 seconds

        internal const string WorkerProcessesAttributeName = "workerProcesses";
        internal const string AppPoolStateAttributeName = "appPoolState";

        private zl.AppPoolManager recyclePool;

        internal RecycleAppProvider(ProviderInfo contentSourceBase, DeploymentContext settings) : base(contentSourceBase, settings)
        {
        }

        public override string ProviderName
        {
            get { return RecycleAppName; }
        }

        // path (key)
        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData(RecycleAppProvider.PathAttributeName, this.Info.Name, pe.AttributeKind.Key);
        }

        /// <summary>
        /// Get all the object properties
        /// </summary>
        /// <param name="elements"></param>
        public override void GetAttributes(aab.AttributeWriter elements)
        {
            // isDest and recycleMode are written in every case; the rest depends on whether the
            // context has a package.
            elements.Add(new nb.AttributeData("isDest", this.Context.HasPackage));
            elements.Add(new nb.AttributeData(RecycleAppProvider.RecycleModeAttributeName, this.RecycleMode.ToString(), pe.AttributeKind.DoNotDelete));
            // With a package, a missing web server is an error, and no pool attributes are
            // written.
            if (this.Context.HasPackage)
            {
                if (!rf.FeatureToggles.IsWebServerInstalled)
                {
                    throw new xe.DeploymentBaseException(StringResources.NeedIIS7ForRecycleApp);
                }
                string str = this.AppPool;
                return;
            }

            // Without a package, pool details are added only for a named application on a machine
            // where the web server is installed.
            if (!string.IsNullOrEmpty(this.Info.Name) && rf.FeatureToggles.IsWebServerInstalled)
            {
                string str = this.AppPool;
                elements.Add(new nb.AttributeData(RecycleAppProvider.AppPoolAttributeName, str, pe.AttributeKind.DoNotDelete));
                this.PoolManager.GetAppPoolInfo(elements);
            }
        }

        public override void Add(fy.SyncItem ctx, bool whatIf)
        {
            // A what-if run returns before the pool manager is opened, so it changes nothing.
            if (whatIf)
            {
                return;
            }

            string str = this.AppPool;
            this.PoolManager.RecycleAppPool(this.RecycleMode, this.Timeout);
        }

        public override void Update(fy.SyncItem ctx, bool whatIf)
        {
            // Update performs the same recycle as Add.
            this.Add(ctx, whatIf);
        }

        private Shapes.Shape RecycleMode
        {
            // Falls back to Shape.Default when the target has no recycleMode setting.
            get { return this.Info.Target.GetSettingValue<Shapes.Shape>(RecycleAppProvider.RecycleModeAttributeName, Shapes.Shape.Default); }
        }

        private int Timeout
        {
            // -1 is passed to RecycleAppPool when the target has no timeout setting.
            get { return this.Info.Target.GetSettingValue<int>("timeout", -1); }
        }

        private string AppPool
        {
            get { return this.PoolManager.mgn; }
        }

        private zl.AppPoolManager PoolManager
        {
            get
            {
                // Opened on first use and then cached for this provider's lifetime, so every later
                // call reuses the same manager.
                if (this.recyclePool == null)
                {
                    this.recyclePool = zl.AppPoolManager.OpenForApplication(this.Info.Name, this.Context);
                }
                return this.recyclePool;
            }
        }
    }
}
