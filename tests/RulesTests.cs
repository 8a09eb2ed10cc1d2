/*
 * Checks how skip directives match objects, and how rules and link-extension sections parsed from
 * configuration XML turn entries on and off. Section parses a snippet into the navigator form the
 * collections take, and the link test swaps the provider catalog's binding types for one local
 * type, restoring them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        private static XPathNavigator Section(string xml)
        {
            // The navigator starts at the document node, so moving to the first child lands on the
            // root element that the collections read.
            XPathNavigator navigator = new XPathDocument(new StringReader(xml)).CreateNavigator();
            navigator.MoveToFirstChild();
            return navigator;
        }

        [Fact]
        public void SkipDirectiveMatchesObjectNameAndAbsolutePath()
        {
            // Both rules must hold: the object must be a filePath and its absolute path must match
            // \\App_Data\\, which is matched regardless of case, since the lower-case app_data
            // path is accepted.
            var directive = new SkipRules.SkipDirectiveSet("data", @"objectName=filePath,absolutePath=\\App_Data\\", true);

            Assert.True(directive.MatchesAllRules("filePath", @"C:\site\app_data\db.mdf"));
            // A matching path with the wrong object name fails, and so does the right object name
            // with another folder.
            Assert.False(directive.MatchesAllRules("dirPath", @"C:\site\App_Data\db.mdf"));
            Assert.False(directive.MatchesAllRules("filePath", @"C:\site\bin\db.mdf"));
        }

        [Fact]
        public void RulesSectionEnablesAndDisablesRules()
        {
            var rules = new ou.ProviderCollection(Section(
                "<rules>" +
                "<rule name='DependencyCheckFailOnWarning' type='DependencyChecks.DependencyWarningCheck' enabled='true'/>" +
                "<rule name='IgnoreFileLastWriteTime' type='FileTimeRules.FileLastWriteTimeRule' enabled='false'/>" +
                "</rules>"), "dorvodex.exe.configSettings");

            WebDeployment.HandlerProvider failOnWarning, ignoreTime;
            Assert.True(rules.TryGet("DependencyCheckFailOnWarning", out failOnWarning));
            Assert.True(rules.TryGet("IgnoreFileLastWriteTime", out ignoreTime));
            Assert.True(failOnWarning.IsEnabled);
            Assert.False(ignoreTime.IsEnabled);
        }

        [Fact]
        public void DisabledRuleIsNotAmongTheRulesRun()
        {
            var ruleSet = new ou.ProviderCollection(Section(
                "<rules><rule name='IgnoreFileLastWriteTime' type='FileTimeRules.FileLastWriteTimeRule' enabled='false'/></rules>"),
                "dorvodex.exe.configSettings");
            var run = new List<string>();
            // Collects the names of enabled entries only; the rule that the section disables must
            // not be among them.
            foreach (WebDeployment.HandlerProvider rule in ruleSet)
            {
                if (rule.IsEnabled)
                {
                    run.Add(rule.ProviderName);
                }
            }
            Assert.DoesNotContain("IgnoreFileLastWriteTime", run);
        }

        [Fact]
        public void LinkExtensionEnabledTrueLeavesItEnabled()
        {
            // The private static bindingTypes list is swapped by reflection so the collection can
            // only resolve OffByDefaultLink, and the finally block puts the saved list back so
            // that other tests see the real catalog.
            FieldInfo bindingTypes = typeof(Plugins.Providers.ProviderCatalog).GetField("bindingTypes", BindingFlags.Static | BindingFlags.NonPublic);
            object saved = bindingTypes.GetValue(null);
            bindingTypes.SetValue(null, new List<Type> { typeof(OffByDefaultLink) });
            try
            {
                var links = new App.Extensions.Links.LinkExtensionCollection(Section(
                    "<linkExtensions><linkExtension name='OffByDefaultLink' enabled='true'/></linkExtensions>"), "dorvodex.exe.configSettings");
                SyncProviders.SyncProviderBase link;
                Assert.True(links.TryGetExtension("OffByDefaultLink", out link));
                // enabled='true' in the section must leave DisableLink false on the resolved
                // extension.
                Assert.False(link.DisableLink);
            }
            finally
            {
                bindingTypes.SetValue(null, saved);
            }
        }

        /// <summary>
        /// A link extension that starts out disabled, as the inbox ones mostly do.
        /// </summary>
        public class OffByDefaultLink : SyncProviders.SyncProviderBase
        {
            public OffByDefaultLink() : base(true) { }
            /// <summary>
            /// Yields no children; only its name and its enabled state matter to the test.
            /// </summary>
            public override IEnumerable<acp.ProviderBase> GetChildProviders(fy.SyncItem item, up.ProviderOptions options) { yield break; }
            public override string ProviderName { get { return "OffByDefaultLink"; } }
            public override string DisplayName { get { return ProviderName; } }
            public override string Description2 { get { return ProviderName; } }
        }
    }
}
