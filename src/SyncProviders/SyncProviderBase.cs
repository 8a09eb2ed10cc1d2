/*
 * Base for link extension providers: subclasses list child providers for a sync item, and
 * CreateProvider instantiates a subclass from its Type. A flag, set at construction and changeable
 * through DisableLink, decides whether Category shows an enable or a disable switch before
 * ProviderName.
 */
namespace SyncProviders
{
    using Deployment.Resources;
    using Installers;
    using Microsoft.Web.Deployment;
    using ob;
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Base class for link extension providers. Category shows the dorvodex command line that
    /// toggles this link.
    /// </summary>
    public abstract class SyncProviderBase : WebExtensionInstaller
    {
        private bool disableLink;

        public abstract IEnumerable<acp.ProviderBase> GetChildProviders(fy.SyncItem item, up.ProviderOptions options);

        protected SyncProviderBase(bool disableLinks)
        {
            this.disableLink = disableLinks;
        }

        /// <summary>
        /// A null type and any DeploymentException from InstanceFactory both end as an
        /// UnknownLinkExtension DeploymentException naming the type; the null check throws inside
        /// the try so it is wrapped too. Other exception types pass through.
        /// </summary>
        internal static SyncProviderBase CreateProvider(Type type)
        {
            SyncProviderBase provider;
            try
            {
                if (type == null)
                {
                    throw new DeploymentException(StringResources.ExpectingAttribute, new object[] { "type" });
                }
                provider = InstanceFactory.CreateInstance<SyncProviderBase>(type, new object[0]);
            }
            catch (DeploymentException exception)
            {
                throw new DeploymentException(exception, StringResources.UnknownLinkExtension, new object[] { type });
            }
            return provider;
        }

        public bool DisableLink
        {
            get
            {
                return this.disableLink;
            }
            set
            {
                this.disableLink = value;
            }
        }

        public override string Category
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                // For a provider named X the text ends in "-enableLink:X", or "-disableLink:X"
                // once the link is disabled.
                if (!this.disableLink)
                {
                    builder.Append("dorvodex.exe -verb:sync -source:webserver -dest:auto,computerName=MyComputer -enableLink:");
                }
                else
                {
                    builder.Append("dorvodex.exe -verb:sync -source:webserver -dest:auto,computerName=MyComputer -disableLink:");
                }
                builder.Append(this.ProviderName);
                return builder.ToString();
            }
        }
    }
}
