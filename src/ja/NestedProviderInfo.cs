using System;
using Deployment.Resources;
using Deployment.Session;
using Keys;
using Providers4;

namespace ja
{
    /// <summary>
    /// The object provider that works through a remote agent (a computerName or wmsvc address was
    /// given). Stand-in: the remote agent service is not part of this program and no run reaches
    /// another machine, so every request reports the destination as unreachable.
    /// </summary>
    internal class NestedProviderInfo : acp.ProviderBase
    {
        private readonly string _providerName;

        internal NestedProviderInfo(ProviderInfo info, DeploymentContext context)
            : this(info, context, null)
        {
        }

        internal NestedProviderInfo(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context)
        {
            _providerName = info == null ? string.Empty : info.Application.Name;
        }

        public override string ProviderName
        {
            get { return _providerName; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            throw Unreachable();
        }

        internal void GetVersion(out Version sdkVersion, out Version engineVersion)
        {
            throw Unreachable();
        }

        internal bool CanProviderApply(string providerName, string nextPropertyName)
        {
            throw Unreachable();
        }

        /// <summary>
        /// The package entry the remote agent read the object from.
        /// </summary>
        internal Packages2.PackageEntry PackageEntry
        {
            get { throw Unreachable(); }
        }

        internal static Exception Unreachable()
        {
            return new Deployment2.DeploymentErrorException(KeyCode.ConnectFailure, StringResources.ERROR_DESTINATION_NOT_REACHABLE);
        }
    }
}
