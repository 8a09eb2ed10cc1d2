using System;
using an;
using Deployment.Resources;
using dk;
using fy;

namespace Applications
{
    /// <summary>
    /// ApplicationProvider object type.
    /// </summary>
    internal class ApplicationProvider : ObjectResolver
    {
        /// <summary>
        /// Dumps the factory specific to the supplied node's provider in a deployment manifest.
        /// </summary>
        /// <param name="node">The root node of an object within a deployment manifest.</param>
        /// <param name="factoryName">Returns the factory name.</param>
        /// <param name="factoryUri">Returns the factory URI.</param>
        public override void GetFactoryInfo(SyncItem node, out string factoryName, out string factoryUri)
        {
            factoryName = "createApp";
            // The key attribute value, the application path, serves as the factory URI.
            factoryUri = node.KeyAttribute.GetValue<string>();
        }

        /// <summary>
        /// Returns a text summary of the object within the supplied dataNode argument.
        /// </summary>
        /// <param name="node">A data node that represents the data stored within the object.</param>
        /// <returns>An displayable text summarization of the data stored within the object.</returns>
        public override string GetSummary(SyncItem node)
        {
            // The summary embeds the key path in a localized format string.
            return StringFormatter.Format(StringResources.CreateApplicationProviderSummary, node.KeyAttribute.GetValue<string>());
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
            // The description reuses the friendly name text.
            return GetAttrFriendlyName(objectName, attrName);
        }

        private static string GetAttrFriendlyName(string objectName, string attrName)
        {
            switch (attrName)
            {
                case "path": return StringResources.CreateApp_KeyAttributeName;
                // An empty string is returned, rather than the raw name, for these attributes,
                // unlike the default case.
                case "appExists": return String.Empty;
                case "applicationPool": return String.Empty;
                case "enable32BitAppOnWin64": return StringResources.CreateApp_Enable32BitAppOnWin64;
                case "managedPipelineMode": return StringResources.CreateApp_ManagedPipelineMode;
                case "managedRuntimeVersion": return StringResources.CreateApp_ManagedRuntimeVersion;
                case "isDest": return string.Empty;
                // Any attribute not listed falls back to its raw name.
                default:
                    return attrName;
            }
        }
    }
}
