using System;
using Deployment.Session;
using Providers4;

namespace yb
{
    /// <summary>
    /// A provider factory: the name users type for a provider, the texts and examples shown for
    /// it, the permission kind it needs, the settings it supports, and the creation of the object
    /// provider for one path.
    /// </summary>
    public abstract class ProviderBase
    {
        /// <summary>
        /// Instantiates a factory type found by the provider catalog; its constructor may be
        /// non-public.
        /// </summary>
        internal static ProviderBase Create(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            return (ProviderBase)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// The provider name users type, such as "runCommand".
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// The provider's friendly name (a ProviderFriendlyName resource in the factories); Name
        /// when a factory gives none.
        /// </summary>
        public virtual string Description
        {
            get { return Name; }
        }

        /// <summary>
        /// The text describing what the provider is for; the friendly name when a factory gives
        /// none.
        /// </summary>
        public virtual string DisplayName
        {
            get { return Description; }
        }

        /// <summary>
        /// An example path or argument for the provider, such as "Default Web Site"; empty when
        /// the provider takes none.
        /// </summary>
        public virtual string SiteName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// An example dorvodex command line using the provider; empty when a factory gives none.
        /// </summary>
        public virtual string CommandLine
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The kind of permission using the provider needs.
        /// </summary>
        public virtual Permissions.PermissionFlags ProviderKind
        {
            get { return Permissions.PermissionFlags.None; }
        }

        /// <summary>
        /// The settings the provider accepts; none by default.
        /// </summary>
        public virtual ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[0];
        }

        /// <summary>
        /// Creates the object provider for the path and settings in info.
        /// </summary>
        internal acp.ProviderBase CreateProvider(ProviderInfo info, DeploymentContext context)
        {
            return Create(info, context);
        }

        protected abstract acp.ProviderBase Create(ProviderInfo info, DeploymentContext context);
    }
}
