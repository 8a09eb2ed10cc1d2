/*
 * Abstract base for providers that expose read-only and required flags, an access control list
 * definition, an XPath navigator, and a way to update declared parameters. Subclasses build it
 * either with provider info and a context or with a context alone. Every subclass shares a single
 * static version, which is always 1.0.
 */
using System;

namespace SettingsBase
{
    internal abstract class SettingsBaseType : acp.ProviderBase
    {
        public abstract bool IsReadOnly
        {
            get;
        }

        public abstract bool IsRequired
        {
            get;
        }

        public abstract qk.AccessControlList Definition
        {
            get;
        }

        public abstract System.Xml.XPath.XPathNavigator Navigator
        {
            get;
        }

        /// <summary>
        /// Subclasses decide how the passed list updates their declared parameters.
        /// </summary>
        public abstract void UpdateDeclaredParameters(qk.AccessControlList parameters);

        /// <summary>
        /// The version is static, so every subclass reports the same value.
        /// </summary>
        public static System.Version Version
        {
            get
            {
                return version;
            }
        }

        protected SettingsBaseType(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context)
            : base(info, context)
        {
        }

        protected SettingsBaseType(Deployment.Session.DeploymentContext context)
            : base(context)
        {
        }

        /// <summary>
        /// The static initializer runs before Version is first read, so the getter never returns
        /// null.
        /// </summary>
        private static System.Version version = new System.Version(1, 0);
    }
}
