/*
 * Reports one installed component as an item with no key attribute, and with two attributes: the
 * component's name and whether it is installed. Both values are fixed when the object is
 * constructed.
 */
using System.Globalization;

namespace InstalledComponents
{
    //<summary>
    //Element that describes an installed component and whether it is installed.
    //</summary>
    internal class InstalledComponentSetting : acp.ProviderBase
    {
        internal const string ComponentKeyName = "installedComponent";
        internal const string NameAttribute = "name";
        internal const string InstalledAttribute = "installed";

        private string component;
        private bool installed;

        internal InstalledComponentSetting(Deployment.Session.DeploymentContext context,
                        string component, bool installed)
            : base(context)
        {
            this.component = component;
            this.installed = installed;
        }

        //<devdoc>
        //Name used to identify the tag element.
        //</devdoc>
        public override string ProviderName
        {
            get { return ComponentKeyName; }
        }

        /// <summary>
        /// A null key attribute means this item has no identifying key.
        /// </summary>
        public override nb.AttributeData CreateKeyAttributeData()
        {
            // no primary key
            return null;
        }

        public override void GetAttributes(aab.AttributeWriter attributes)
        {
            attributes.Add(new nb.AttributeData(NameAttribute, component));
            // Invariant formatting writes "True" or "False" whatever the current culture is.
            attributes.Add(
                    new nb.AttributeData(InstalledAttribute,
                        installed.ToString(CultureInfo.InvariantCulture)
                        )
                    );
        }
    }
}
