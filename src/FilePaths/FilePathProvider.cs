using System.IO;
using Deployment.Resources;
using dk;
using fy;

namespace FilePaths
{
    /// <summary>
    /// FilePathProvider object type.
    /// </summary>
    internal class FilePathProvider : ObjectResolver
    {
        /// <summary>
        /// Returns the aboslute path of the object within the deployment manifest represented by the specified root node.
        /// </summary>
        /// <param name="node">Root node of an object within the deployment manifest.</param>
        /// <returns>The absolute path of the object within the deployment manifest represented by the specified root node.</returns>
        public override string GetAbsolutePath(SyncItem node)
        {
            // Only a parent of provider "dirPath" makes the key relative; for any other parent, or
            // none, the key is taken as the full path.
            if (node.Parent != null && node.Parent.Name == "dirPath")
            {
                // For example, a parent full path "C:\site" and key "a.txt" give "C:\site\a.txt";
                // a rooted key replaces the parent path.
                return Path.Combine(node.Parent.ProviderPath, node.KeyAttribute.GetValue<string>());
            }
            else
            {
                return node.KeyAttribute.GetValue<string>();
            }
        }

        /// <summary>
        /// Returns a text summary of the object within the supplied dataNode argument.
        /// </summary>
        /// <param name="node">A data node that represents the data stored within the object.</param>
        /// <returns>An displayable text summarization of the data stored within the object.</returns>
        public override string GetSummary(SyncItem node)
        {
            return node.KeyAttribute.GetValue<string>();
        }

        /// <summary>
        /// Returns the user friendly name of an attribute in an object type.
        /// </summary>
        /// <param name="objectName">The friendly name of the object type in which the attribute is defined.</param>
        /// <param name="attrName">The name of the attribute.</param>
        /// <returns>The attribute's friendly name.</returns>
        public override string GetAttributeFriendlyName(string objectName, string attrName)
        {
            return GetAttrFriendlyName(objectName, attrName);
        }

        /// <summary>
        /// Returns the description of an attribute in an object type.
        /// </summary>
        /// <param name="objectName">The friendly name of the object type in which the attribute is defined.</param>
        /// <param name="attrName">The name of the attribute.</param>
        /// <returns>The attribute's friendly name.</returns>
        public override string GetAttributeDescription(string objectName, string attrName)
        {
            // The description is the same text as the friendly name.
            return GetAttrFriendlyName(objectName, attrName);
        }

        private static string GetAttrFriendlyName(string objectName, string attrName)
        {
            switch (attrName)
            {
                case "attributes": return StringResources.FilePath_AttribAttributeName;
                case "path": return StringResources.Common_PathAttributeName;
                case "securityDescriptor": return StringResources.FilePath_SecurityAttributeName;
                case "parentSecurityDescriptors": return StringResources.DirPath_ParentSecurityAttributeName;
                // Unknown attribute names fall back to the raw name, so an unlisted attribute
                // still shows something.
                default:
                    return attrName;
            }
        }
    }
}
