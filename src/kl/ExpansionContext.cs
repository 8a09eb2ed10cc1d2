using System;
using Deployment.Options;
using Deployment.Session;

namespace kl
{
    /// <summary>
    /// The context of the objects made for one sync or one call, below the given parent object;
    /// disposing it releases what they stored in it.
    /// </summary>
    internal class ExpansionContext : DeploymentContext, IDisposable
    {
        internal ExpansionContext(DeploymentOptions options, fy.SyncItem parent)
            : base(options, parent)
        {
        }

        public void Dispose()
        {
            ReleaseResources();
        }
    }
}
