/*
 * Supplies the path, summary and attribute labels for items whose key attribute holds a path
 * string.
 */
using System.IO;
using Deployment.Resources;
using dk;
using fy;

namespace DeployProviders
{
    internal class DeployProvider : ObjectResolver
    {
        /// <summary>
        /// With a dirPath parent, joins its path to the key value: parent C:\site and key
        /// app\web.config give C:\site\app\web.config. Path.Combine returns a rooted key unchanged;
        /// with no dirPath parent the key value alone is returned.
        /// </summary>
        public override string GetAbsolutePath(SyncItem providerOptions)
        {
            if (providerOptions.Parent != null && providerOptions.Parent.Name == "dirPath")
            {
                return Path.Combine(providerOptions.Parent.ProviderPath, providerOptions.KeyAttribute.GetValue<string>());
            }
            return providerOptions.KeyAttribute.GetValue<string>();
        }

        public override string GetSummary(SyncItem providerOptions)
        {
            return providerOptions.KeyAttribute.GetValue<string>();
        }

        public override string GetAttributeFriendlyName(string attributeName, string wellKnownValue)
        {
            return GetDescriptiveValue(wellKnownValue);
        }

        public override string GetAttributeDescription(string attributeName, string wellKnownValue)
        {
            return GetDescriptiveValue(wellKnownValue);
        }

        /// <summary>
        /// Five known names get a localized label; any other value, null included, is returned as
        /// is. The attribute name is ignored, so friendly name and description are the same text.
        /// </summary>
        private static string GetDescriptiveValue(string wellKnownValue)
        {
            switch (wellKnownValue)
            {
                case "lastWriteTime":
                    return StringResources.Common_LastWriteTimeAttributeName;
                case "attributes":
                    return StringResources.FilePath_AttribAttributeName;
                case "path":
                    return StringResources.Common_PathAttributeName;
                case "securityDescriptor":
                    return StringResources.FilePath_SecurityAttributeName;
                case "size":
                    return StringResources.Common_SizeAttributeName;
                default:
                    return wellKnownValue;
            }
        }
    }
}
