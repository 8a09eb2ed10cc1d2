/*
 * Provider type defined by an XML element. LoadFromNavigator must run before Name or Create are
 * used: it clones the element, requires a non-empty "name" attribute and reads an optional
 * "description". Create then builds an XmlConfigProvider from the stored element and name.
 */
using System;
using System.Xml.XPath;
using Deployment.Resources;
using Deployment.Session;
using Permissions;
using Providers4;

namespace sm
{
    internal class ProviderXmlDefinition : yb.ProviderBase
    {
        private XPathNavigator navigator;
        private string description;
        private string name;

        public override string Name
        {
            get { return name; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            // Before LoadFromNavigator, navigator and Name are null here.
            return new ks.XmlConfigProvider(info, context, navigator, Name);
        }

        public void LoadFromNavigator(XPathNavigator navigator)
        {
            if (navigator == null)
            {
                throw new ArgumentNullException("navigator");
            }

            // Cloning gives this object its own position, so later moves of the caller's navigator
            // do not change what is stored.
            this.navigator = navigator.Clone();
            name = this.navigator.GetAttribute("name", string.Empty);
            if (string.IsNullOrEmpty(name))
            {
                // A missing or empty name throws a ConfigFormatException with no file path.
                throw new en.ConfigFormatException(this.navigator, null, StringResources.ArgumentCannotBeNullOrEmpty, "name");
            }
            description = this.navigator.GetAttribute("description", string.Empty);
        }

        public override string DisplayName
        {
            get
            {
                // A missing or empty description falls back to the resource text.
                if (string.IsNullOrEmpty(description))
                {
                    return StringResources.DeclaredManifestProviderDescription;
                }
                return description;
            }
        }

        public override string SiteName
        {
            get { return string.Empty; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameDeclaredManifest; }
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.Declared; }
        }
    }
}
