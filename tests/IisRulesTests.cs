/*
 * Runs the engine's web server rules directly on small XML trees whose elements act as objects,
 * giving each side a system info document with its OS and web server versions. NodeProvider
 * exposes an element, its attributes and its child elements to the engine, and applies adds,
 * updates and deletes to the tree. Item wraps a tree with its system info, and Sync runs one sync
 * and returns the changed destination. Each test compares a sync whose versions trigger a rule
 * with one whose versions do not. The last two tests check the rule names on the command line and
 * the version read from the InetStp registry key.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Deployment.Options;
using Deployment.Session;
using Deployment.Sync;
using fy;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The web server rules that decide on the system info of both sides (SyncXP, AppPoolIdentity,
    /// MetakeyToIIS6, ClassicAppPoolProtectRule, IISSchemaDifferenceRuleHandlerName), run by the
    /// engine as a sync runs them, and the web server version they read.
    /// </summary>
    [Collection("Registry")]
    public class IisRulesTests
    {
        /// <summary>
        /// An object of an XML tree: its element's name is its kind, its first attribute its key,
        /// its child elements its children; changes are made to the tree.
        /// </summary>
        private class NodeProvider : acp.ProviderBase
        {
            private readonly XmlElement _node;

            public NodeProvider(DeploymentContext context, XmlElement node) : base(context)
            {
                _node = node;
            }

            public override string ProviderName
            {
                get { return _node.LocalName; }
            }

            public override nb.AttributeData CreateKeyAttributeData()
            {
                // The first attribute is the key, for example path='1' for <metaKey path='1'/>;
                // GetAttributes starts at index 1 so the key is not listed twice.
                return new nb.AttributeData(_node.Attributes[0].Name, _node.Attributes[0].Value);
            }

            public override void GetAttributes(aab.AttributeWriter writer)
            {
                for (int i = 1; i < _node.Attributes.Count; i++)
                {
                    writer.Add(new nb.AttributeData(_node.Attributes[i].Name, _node.Attributes[i].Value));
                }
            }

            public override IEnumerable<acp.ProviderBase> GetChildProviders()
            {
                // The children are copied into a list before yielding because the sync may add or
                // remove child elements of this node while it walks them. Without the copy, the
                // live ChildNodes list would change under the enumeration.
                foreach (XmlElement child in new List<XmlElement>(ChildElements()))
                {
                    yield return new NodeProvider(Context, child);
                }
            }

            private IEnumerable<XmlElement> ChildElements()
            {
                // Text and comment nodes are skipped; only elements count as children.
                foreach (XmlNode child in _node.ChildNodes)
                {
                    if (child is XmlElement)
                    {
                        yield return (XmlElement)child;
                    }
                }
            }

            public override void Update(SyncItem source, bool whatIf)
            {
                // Attributes are set from the source but never removed, so an attribute that only
                // the destination has stays.
                foreach (ml.ConfigAttribute attribute in source.Attributes)
                {
                    _node.SetAttribute(attribute.Name, attribute.GetValue<string>());
                }
            }

            public override acp.ProviderBase AddChild(SyncItem source, int position, bool whatIf)
            {
                // The new element gets the source's name and key first, then Update copies the
                // remaining attributes; the element is always appended after the existing
                // children.
                XmlElement child = _node.OwnerDocument.CreateElement(source.Name);
                child.SetAttribute(source.KeyAttribute.Name, source.KeyAttribute.GetValue<string>());
                _node.AppendChild(child);
                NodeProvider provider = new NodeProvider(Context, child);
                provider.Update(source, whatIf);
                return provider;
            }

            public override void Delete(bool whatIf)
            {
                _node.ParentNode.RemoveChild(_node);
            }
        }

        private static SyncItem Item(XmlDocument tree, string systemInfo)
        {
            SyncItem item = SyncItem.Create(new NodeProvider(new DeploymentContext(new DeploymentOptions(), null), tree.DocumentElement), true);
            // The system info is cached on the item under SystemInfoObject as an XPath navigator,
            // where the rules find each side's versions.
            item.SetCachedValue("SystemInfoObject", new XPathDocument(new StringReader(systemInfo)).CreateNavigator());
            return item;
        }

        private static string SystemInfo(string osVersion, int iisMajorVersion)
        {
            // SystemInfo("6.1", 7) gives <systemInfo osVersion='6.1'><iisSystemInfo
            // iisMajorVersion='7' iisMinorVersion='0'/></systemInfo>; the minor version is always
            // 0.
            return "<systemInfo osVersion='" + osVersion + "'><iisSystemInfo iisMajorVersion='" + iisMajorVersion + "' iisMinorVersion='0'/></systemInfo>";
        }

        private static XmlDocument Tree(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        /// <summary>
        /// Syncs the source tree into the destination tree under the default rules (with the
        /// rule named enabled) and returns the destination tree.
        /// </summary>
        private static XmlDocument Sync(string source, string sourceInfo, string destination, string destinationInfo, string enabledRule = null)
        {
            XmlDocument destinationTree = Tree(destination);
            // Only the named rule is looked up in the default rules and added; an unknown name
            // fails the test at TryGet.
            SyncRuleSet ruleSet = new SyncRuleSet();
            if (enabledRule != null)
            {
                WebDeployment.HandlerProvider rule;
                Assert.True(SyncRuleSet.LoadDefaultRules().TryGet(enabledRule, out rule));
                ruleSet.Rules.Add(rule);
            }
            // The source tree is parsed afresh on each call while the destination tree is kept, so
            // the caller inspects exactly what the sync changed.
            Item(Tree(source), sourceInfo).SyncTo(Item(destinationTree, destinationInfo), ruleSet);
            return destinationTree;
        }

        private const string ClassicPool = "/LM/W3SVC/AppPools/Classic .NET AppPool";

        [Fact]
        public void ClassicAppPoolIsKeptOnAnOlderSystemOnly()
        {
            string source = "<metaKey path='/LM/W3SVC/AppPools'/>";
            string destination = "<metaKey path='/LM/W3SVC/AppPools'><metaKey path='" + ClassicPool + "'/></metaKey>";

            // The classic pool exists only on the destination, so a plain sync deletes it. With a
            // destination on IIS 7 (OS 6.1) it survives, while a destination on version 10 loses
            // it.
            XmlDocument older = Sync(source, SystemInfo("10.0", 10), destination, SystemInfo("6.1", 7));
            Assert.NotNull(older.SelectSingleNode("//metaKey[@path='" + ClassicPool + "']"));

            XmlDocument newer = Sync(source, SystemInfo("10.0", 10), destination, SystemInfo("10.0", 10));
            Assert.Null(newer.SelectSingleNode("//metaKey[@path='" + ClassicPool + "']"));
        }

        [Fact]
        public void SyncXpKeepsTheAppPoolsKeyFromAnIis5SourceOnly()
        {
            string source = "<metaKey path='/LM/W3SVC'/>";
            string destination = "<metaKey path='/LM/W3SVC'><metaKey path='AppPools'/><metaKey path='Filters'/></metaKey>";

            // From an IIS 5 source (OS 5.1), the destination keeps its AppPools key but still
            // loses Filters. From IIS 6 (OS 5.2), AppPools is deleted like any key the source
            // lacks.
            XmlDocument fromIis5 = Sync(source, SystemInfo("5.1", 5), destination, SystemInfo("6.1", 7));
            Assert.NotNull(fromIis5.SelectSingleNode("//metaKey[@path='AppPools']"));
            Assert.Null(fromIis5.SelectSingleNode("//metaKey[@path='Filters']"));

            XmlDocument fromIis6 = Sync(source, SystemInfo("5.2", 6), destination, SystemInfo("6.1", 7));
            Assert.Null(fromIis6.SelectSingleNode("//metaKey[@path='AppPools']"));
        }

        [Fact]
        public void AppPoolIdentityPassesTheWamUserOnlyForASpecificUser()
        {
            const string wamUser = "<metaProperty name='WAMUserName' value='user'/>";
            string destination = "<metaKey path='/LM/W3SVC' AppPoolIdentityType='{0}'/>";
            string source = "<metaKey path='/LM/W3SVC' AppPoolIdentityType='{0}'>" + wamUser + "</metaKey>";

            // AppPoolIdentityType 2 on both sides drops the WAMUserName property and 3 passes it.
            // With 3 coming from IIS 5 to IIS 6, the property is dropped again.
            XmlDocument poolIdentity = Sync(string.Format(source, 2), SystemInfo("5.2", 6), string.Format(destination, 2), SystemInfo("5.2", 6));
            Assert.Null(poolIdentity.SelectSingleNode("//metaProperty"));

            XmlDocument specificUser = Sync(string.Format(source, 3), SystemInfo("5.2", 6), string.Format(destination, 3), SystemInfo("5.2", 6));
            Assert.NotNull(specificUser.SelectSingleNode("//metaProperty[@name='WAMUserName']"));

            XmlDocument acrossVersions = Sync(string.Format(source, 3), SystemInfo("5.1", 5), string.Format(destination, 3), SystemInfo("5.2", 6));
            Assert.Null(acrossVersions.SelectSingleNode("//metaProperty"));
        }

        [Fact]
        public void MetakeyFromANewerServerPassesOnASystemNewerThanVersion5()
        {
            // The child key 1 from an IIS 10 source is added on an IIS 7 destination, whose
            // version is above 5.
            XmlDocument synced = Sync("<metaKey path='/LM/W3SVC'><metaKey path='1'/></metaKey>", SystemInfo("10.0", 10), "<metaKey path='/LM/W3SVC'/>", SystemInfo("6.1", 7));
            Assert.NotNull(synced.SelectSingleNode("//metaKey[@path='1']"));
        }

        [Fact]
        public void SchemaDifferenceRuleBlocksCustomFieldsWhenEnabled()
        {
            string source = "<site name='s'><logFile name='l'><customFields name='c'/><other name='o'/></logFile></site>";
            string destination = "<site name='s'><logFile name='l'/></site>";

            // With the schema difference rule enabled, the customFields child of logFile is not
            // added while its sibling other is; without the rule, both come across.
            XmlDocument blocked = Sync(source, SystemInfo("10.0", 10), destination, SystemInfo("10.0", 10), "IISSchemaDifferenceRuleHandlerName");
            Assert.Null(blocked.SelectSingleNode("//customFields"));
            Assert.NotNull(blocked.SelectSingleNode("//other"));

            XmlDocument byDefault = Sync(source, SystemInfo("10.0", 10), destination, SystemInfo("10.0", 10));
            Assert.NotNull(byDefault.SelectSingleNode("//customFields"));
        }

        [Fact]
        public void TheRulesAreKnownToTheCommandLine()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dorvodex-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            const string rules = "SyncXP,AppPoolIdentity,MetakeyToIIS6,ClassicAppPoolProtectRule,IISSchemaDifferenceRuleHandlerName";
            try
            {
                // Both runs must exit with 0, which shows that the command line accepts every name
                // in the comma-separated list for both -enableRule and -disableRule.
                EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + folder, "-dest:dirPath=" + folder + "-copy", "-enableRule:" + rules);
                EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + folder, "-dest:dirPath=" + folder + "-copy", "-disableRule:" + rules);
            }
            finally
            {
                Directory.Delete(folder, true);
                // The first sync creates the -copy folder beside the source, so both folders are
                // removed.
                Directory.Delete(folder + "-copy", true);
            }
        }

        [Fact]
        public void TheWebServerVersionComesFromTheInetStpKey()
        {
            const string inetStp = @"SOFTWARE\Microsoft\InetStp";
            // The major version is cached in the private static field s_iisMajorVersion. It is
            // reset to null by reflection after each registry change so that the next check reads
            // the key again.
            System.Reflection.FieldInfo cached = typeof(App.IisVersions.IisVersionChecks).GetField("s_iisMajorVersion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(inetStp))
                {
                    // MajorVersion is written as a DWORD; 10 makes IsIis7OrNewer true and
                    // getSystemInfo report 10.
                    key.SetValue("MajorVersion", 10, RegistryValueKind.DWord);
                }
                cached.SetValue(null, null);
                Assert.True(App.IisVersions.IisVersionChecks.IsIis7OrNewer);
                Assert.Contains("iisMajorVersion=\"10\"", EngineTests.Run(0, "-verb:getSystemInfo", "-source:systemInfo"));

                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(inetStp, false);
                cached.SetValue(null, null);
                // With the key gone, the version reads as 0, which is below 6.
                Assert.False(App.IisVersions.IisVersionChecks.IsIis6OrNewer);
                Assert.Contains("iisMajorVersion=\"0\"", EngineTests.Run(0, "-verb:getSystemInfo", "-source:systemInfo"));
            }
            finally
            {
                // The key and the cache are cleared even when an assertion fails, so later tests
                // see neither the value 10 nor a stale cached version. DeleteSubKeyTree with false
                // does not throw when the key is already gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(inetStp, false);
                cached.SetValue(null, null);
            }
        }
    }
}
