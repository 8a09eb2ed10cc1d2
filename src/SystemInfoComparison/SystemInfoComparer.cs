/*
 * A sync rule that is always enabled and has priority 0.2. PreSync asks the source and destination
 * for their "GetSystemInfo" XML, wraps both in a PathReplacer, and stores it in the context state
 * under this type's name. CompareAttribute and Update later cast that state back. They therefore
 * depend on PreSync having run for the same context. Path-kind attributes are compared in
 * tokenized form, and on update they are rewritten through collapse and expand.
 */
using System;
using System.Xml.XPath;
using Deployment.Resources;
using fy;
using kc;
using ml;
using nb;
using pe;
using PathReplacement;
using SyncEngine;
using TargetAttributes;

namespace SystemInfoComparison
{
    [EnumTarget]
    class SystemInfoComparer : SyncRule
    {
        public override double Priority
        {
            get { return 0.2; }
        }

        public override bool IsEnabled
        {
            get { return true; }
        }
        public override void PreSync(SyncContext context)
        {
            SyncItem source = context.SourceObject;
            SyncItem destination = context.DestinationObject;
            XPathNavigator sourceXmlData = (XPathNavigator)source.Invoke("GetSystemInfo", new object[] { });
            XPathNavigator destinationXmlData = (XPathNavigator)destination.Invoke("GetSystemInfo", new object[] { });
            PathReplacer xmlSystemInfo = new PathReplacer(sourceXmlData, destinationXmlData);
            // This is the same key that NormalizeEnvironmentVariable reads through
            // typeof(SystemInfoComparer).
            context.SetState(this.GetType().ToString() , xmlSystemInfo);
        }
        public override int CompareAttribute(SyncContext context, SyncItem ownerSet, ConfigAttribute srcKey, SyncItem destSet, ConfigAttribute destKey, int retval)
        {
            // Only pairs that the earlier comparison found unequal are looked at again. A result
            // of 0 passes through unchanged, as does any pair where neither attribute has the Path
            // kind.
            if (retval != 0)
            {
                if ((destKey.Kind & AttributeKind.Path) == AttributeKind.Path || (srcKey.Kind & AttributeKind.Path) == AttributeKind.Path)
                {
                    PathReplacer xmlSystemInfo = (PathReplacer)context.GetState(this.GetType().ToString());
                    // The source value is tokenized with false and the destination value with
                    // true. Two paths that tokenize to the same text then compare equal even
                    // though their raw values differ.
                    AttributeData srcKeyNormalized = new AttributeData(srcKey.Name, xmlSystemInfo.TokenizePaths(srcKey.GetValue<string>(), false), srcKey.Kind);
                    AttributeData destinationKeyNormalized = new AttributeData(destKey.Name, xmlSystemInfo.TokenizePaths(destKey.GetValue<string>(), true), destKey.Kind);
                    return srcKeyNormalized.CompareTo(destinationKeyNormalized);
                }

            }
            return retval;
        }


        /// <summary>
        /// Each Path-kind attribute's value is collapsed with true, expanded with false, and
        /// written back through WithAttribute. The loop enumerates the attributes of the collection
        /// passed in, so reassigning collection inside it does not change what is enumerated.
        /// </summary>
        public override void Update(SyncContext context, SyncItem ownerSet, ref SyncItem collection, ref bool shouldUpdateSetObject)
        {
            foreach (ConfigAttribute key in collection.Attributes)
            {
                if ((key.Kind & AttributeKind.Path) == AttributeKind.Path)
                { 
                    PathReplacer xmlSystemInfo = (PathReplacer)context.GetState(this.GetType().ToString());
                    string normalizedValue = xmlSystemInfo.CollapseTokens(key.GetValue<string>(), true);
                    string valueWithSystemRoot = xmlSystemInfo.ExpandTokens(normalizedValue, false);
                    collection = context.WithAttribute(collection, new AttributeData(key.Name, valueWithSystemRoot, key.Kind));
                }
            }
        }

        public override void AddChild(SyncContext context, SyncItem destinationSet, ref SyncItem collweetion, ref bool shouldUpdateSetObject)
        {
            // Adding a child applies the same rewriting as Update, with no owner set.
            Update(context, null, ref collweetion, ref shouldUpdateSetObject);
        }

        public static string NormalizeEnvironmentVariable(SyncContext context, string value, bool toServer)
        {
            PathReplacer xmlSystemInfo = (PathReplacer)context.GetState(typeof(SystemInfoComparer).ToString());
            // When the context holds no PathReplacer under that key, the value is returned
            // unchanged.
            if (xmlSystemInfo == null)
            {
                return value;
            }
            else
            {
                return xmlSystemInfo.TokenizePaths(value, toServer);
            }
        }

        public override string ProviderName
        {
            get { return "EnvironmentVariableNormalize"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleEnvironmentVariable; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleEnvironmentRule; }
        }
    }
}
