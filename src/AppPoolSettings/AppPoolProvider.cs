/*
 * Fills in an app pool manager for a target where app pool and application changes cannot be made.
 * Each of the four overridden operations (recycling a pool, creating an application, setting a
 * pool property and deleting an application) throws a DeployException with the
 * FeatureStoreException key code, and none of them touches the machine or host passed to the base
 * constructor. Callers that reach any of these paths therefore get an error instead of a silent
 * no-op.
 */
using System;


namespace AppPoolSettings
{
    internal class AppPoolProvider : zl.AppPoolManager
    {
        internal AppPoolProvider(string machineName, fz.ConfigurationHost host)
            : base(machineName, host)
        {
        }

        internal override void RecycleAppPool(Shapes.Shape appPool, int timeoutMilliseconds)
        {
            // The same resource string is passed as both message and details, because recycling
            // has no per-call values to report.
            throw new zg.DeployException(
                Keys.KeyCode.FeatureStoreException,
                Deployment.Resources.StringResources.RecycleAppNotSupported,
                Deployment.Resources.StringResources.RecycleAppNotSupported
                );
        }

        internal override void CreateApplication()
        {
            throw new zg.DeployException(
                Keys.KeyCode.FeatureStoreException,
                Deployment.Resources.StringResources.CreateAppNotSupported,
                Deployment.Resources.StringResources.CreateAppNotSupported
                );
        }

        public override void SetAppPoolProperty(string appPoolName, string p)
        {
            // Null names are turned into empty strings so the formatted message always has two
            // values to fill in.
            if (appPoolName == null)
            {
                appPoolName = String.Empty;
            }
            if (p == null)
            {
                p = String.Empty;
            }
            // The pool name and property go into the detailed text only, while the short message
            // stays generic.
            string details = an.StringFormatter.Format(Deployment.Resources.StringResources.SetAppPoolPropertyNotSupportedServer, new object[] { appPoolName, p });
            throw new zg.DeployException(
                Keys.KeyCode.FeatureStoreException,
                Deployment.Resources.StringResources.SetAppPoolPropertyNotSupported,
                details
                );
        }

        internal override void DeleteApplication()
        {
            throw new zg.DeployException(
                Keys.KeyCode.FeatureStoreException,
                Deployment.Resources.StringResources.DeleteAppNotSupported,
                Deployment.Resources.StringResources.DeleteAppNotSupported
                );
        }
    }
}
