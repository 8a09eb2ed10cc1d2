/*
 * Filters configuration section definitions, section content and schema files during a sync.
 * Initialize edits two pattern lists from the rule's configuration: section patterns, which start
 * with "system.serviceModel", and schema patterns, which start empty. AddChild and Update skip
 * schema files whose key matches no schema pattern. AddChild also skips definitions matching no
 * section pattern and section content the configuration host does not list. Delete records deleted
 * definitions in the sync context, so section content under them met later in the same context is
 * traced and skipped.
 */
namespace ww {
    using System;
    using System.Collections.Generic;
    using System.Xml.XPath;
    using System.Text.RegularExpressions;
    using ConfigSectionGroups;
    using Deployment.Resources;
    using SettingsBase;
    using SyncEngine;
    using TargetAttributes;
    using TraceMessages;
    using en;
    using fy;
    using fz;
    using kc;

    [EnumTarget]
    internal class SectionSchemaProvider : SyncRule {
        private List<string> sections = new List<string>();
        private List<string> schemas = new List<string>();

        //
        // ctor
        //
        public SectionSchemaProvider() {
            // As a regex, this pattern's dots match any character and it is unanchored, so
            // "system.serviceModel/bindings" matches too.
            sections.Add("system.serviceModel");
        }

        public override bool IsEnabled {
            get { return true; }
        }

        public override void Initialize(XPathNavigator element, string rootPath) {
            // Reads <sectionList> and <schemaList>, each holding <add name="..."/> and <delete
            // name="..."/> children. Other child names are ignored, and a missing or empty name
            // throws.
            if (element.MoveToChild("sectionList", String.Empty)) {
                bool hadChildren = element.MoveToFirstChild();
                bool hasChildren = hadChildren;
                while (hadChildren) {
                    if (element.LocalName == "add") {
                        string name = element.GetAttribute("name", String.Empty);
                        if (String.IsNullOrEmpty(name)) {
                            throw new ConfigFormatException(element, rootPath, StringResources.ExpectingAttribute, "name");
                        }
                        SafeAddValue(sections, name);
                    }
                    if (element.LocalName == "delete") {
                        string name = element.GetAttribute("name", String.Empty);
                        if (String.IsNullOrEmpty(name)) {
                            throw new ConfigFormatException(element, rootPath, StringResources.ExpectingAttribute, "name");
                        }
                        SafeRemoveValue(sections, name);
                    }
                    hadChildren = element.MoveToNext();
                }
                // The navigator must end back on the rule element for the schemaList lookup. It
                // steps up once from the last child, if there was one, and once from the list
                // itself.
                if (hasChildren) {
                    element.MoveToParent();
                }
                element.MoveToParent();
            }

            if (element.MoveToChild("schemaList", String.Empty)) {
                bool hadChildren = element.MoveToFirstChild();
                bool hasChildren = hadChildren;
                while (hadChildren) {
                    if (element.LocalName == "add") {
                        string name = element.GetAttribute("name", String.Empty);
                        if (String.IsNullOrEmpty(name)) {
                            throw new ConfigFormatException(element, rootPath, StringResources.ExpectingAttribute, "name");
                        }
                        SafeAddValue(schemas, name);
                    }
                    if (element.LocalName == "delete") {
                        string name = element.GetAttribute("name", String.Empty);
                        if (String.IsNullOrEmpty(name)) {
                            throw new ConfigFormatException(element, rootPath, StringResources.ExpectingAttribute, "name");
                        }
                        SafeRemoveValue(schemas, name);
                    }
                    hadChildren = element.MoveToNext();
                }
                if (hasChildren) {
                    element.MoveToParent();
                }
                element.MoveToParent();
            }
        }

        public override void Update(SyncContext syncContext, SyncItem sourceObject, ref SyncItem destObject, ref bool processChildren) {
            // Items of settings providers are not filtered by this rule.
            if (sourceObject.Provider is SettingsBaseType) {
                return;
            }

            if (sourceObject.Parent != null) {
                if (sourceObject.Parent.Name.Equals("appHostSchema", StringComparison.Ordinal) &&
                    destObject.Name.Equals("filePath", StringComparison.Ordinal)) {
                    // Schema patterns are case-sensitive regexes that may match anywhere in the
                    // key. With no schema patterns nothing matches, so every schema file is
                    // skipped.
                    if (!ValueMatchesRegexList(destObject.KeyAttribute.GetValue<string>(), schemas, /*caseInsensitive*/false)) {
                        processChildren = false;
                        return;
                    }
                }
            }
        }
        public override void AddChild(SyncContext syncContext, SyncItem sourceObject, ref SyncItem destObject, ref bool processChildren) {
            bool found = false;
            FormattedTraceMessage error = null;

            if (sourceObject.Provider is SettingsBaseType) {
                return;
            }

            // Here the schema folder is the source itself, whereas Update checks the source's
            // parent.
            if (sourceObject.Name.Equals("appHostSchema", StringComparison.Ordinal) && destObject.Name.Equals("filePath", StringComparison.Ordinal))
            {
                if (!ValueMatchesRegexList(destObject.KeyAttribute.GetValue<string>(), schemas, /*caseInsensitive*/false))
                {
                    processChildren = false;
                    return;
                }
            }

            if (sourceObject.Name == "configSections" || sourceObject.Name == "sectionGroup") {
                if (destObject.Name == "sectionGroup" || destObject.Name == "section") {
                    // For a definition added under configSections or a sectionGroup, its full
                    // section path must match a section pattern.
                    string sectionPath = ConfigurationHost.GetConfigSectionPath(destObject);

                    if (!ValueMatchesRegexList(sectionPath, sections, /*caseInsensitive*/false)) {
                        processChildren = false;
                        return;
                    }

                    // For a section definition from ConfigSectionGroupProvider, only paths equal,
                    // ignoring case, to one of the host's BlockedSectionPaths pass. Any other is
                    // traced and skipped.
                    if (sourceObject.Provider is ConfigSectionGroupProvider && destObject.Name == "section") {
                        string[] blockedSections = ConfigurationHost.GetInstance(sourceObject.Context).BlockedSectionPaths;
                        foreach (string blockedSection in blockedSections) {
                            if (sectionPath.Equals(blockedSection, StringComparison.OrdinalIgnoreCase)) {
                                return;
                            }
                        }
                        error = new FormattedTraceMessage(StringResources.SectionDefinitionAddChildBlockedIgnoringOverride, new object[] { sectionPath });
                        sourceObject.Context.Trace(error);
                        processChildren = false;
                        return;
                    }
                    // Section groups, and sections from other providers, pass once their path
                    // matches.
                    return;
                }
            }

            // Section content added anywhere else passes only if the host lists its path, compared
            // ignoring case. Otherwise it is traced and skipped.
            if (destObject.Name == "section") {
                if (sourceObject.Name != "sectionGroup" && sourceObject.Name != "configSections") {
                    found = false;
                    ConfigurationHost dpObj = ConfigurationHost.GetInstance(sourceObject.Context);
                    string targetPath = ConfigurationHost.GetConfigSectionPath(destObject);

                    IEnumerable<string> sectionPaths = dpObj.SectionPaths;

                    foreach (string compPath in sectionPaths) {
                        if (targetPath.Equals(compPath, StringComparison.OrdinalIgnoreCase)) {
                            found = true;
                            break;
                        }
                    }

                    if (!found) {
                        error = new FormattedTraceMessage(StringResources.SectionAddChildBlocked, new object[] { targetPath });
                        sourceObject.Context.Trace(error);
                        processChildren = false;
                        return;
                    }
                    return;
                }
            }
        }

        public override void Delete(SyncContext syncContext, SyncItem sourceObject, SyncItem destObject, ref bool processChildren) {
            FormattedTraceMessage error = null;

            // A schema file under appHostSchema returns with processChildren false before any
            // section handling.
            if (sourceObject.Name.Equals("filePath", StringComparison.Ordinal) && sourceObject.Parent != null && sourceObject.Parent.Name.Equals("appHostSchema", StringComparison.Ordinal))
            {
                processChildren = false;
                return;
            }

            // Only definitions whose parent is configSections or a sectionGroup are recorded. A
            // definition without a parent falls through to the orphan test.
            if (sourceObject.Name == "section" || sourceObject.Name == "sectionGroup") {
                if (sourceObject.Parent != null) {
                    // If we are deleting a section at below the configSections level,
                    // then we need to track the section path
                    // so we can omit sub-paths when we see them later. We only track
                    // paths <configSections> or directly under <sectionGroup>
                    if (sourceObject.Parent.Name.Equals("configSections", StringComparison.Ordinal) || sourceObject.Parent.Name.Equals("sectionGroup", StringComparison.Ordinal)) {
                        string configSection = ConfigurationHost.GetConfigSectionPath(sourceObject);
                        // The list is keyed by this rule's ToString and created on first use, so
                        // every Delete call of this rule on the same sync context shares it.
                        List<string> deletedSectionPaths = (List<string>)syncContext.GetState(this.ToString());
                        if (deletedSectionPaths == null) {
                            deletedSectionPaths = new List<string>();
                            syncContext.SetState(this.ToString(), deletedSectionPaths);
                        }
                        deletedSectionPaths.Add(configSection);
                        // The definition's children are not visited.
                        processChildren = false;
                        return;
                    }
                }
            }

            // Test for orphaned <section> entries
            if (sourceObject.Name == "section" && sourceObject.Parent != null && !sourceObject.Parent.Name.Equals("configSections", StringComparison.Ordinal) && !sourceObject.Parent.Name.Equals("sectionGroup", StringComparison.Ordinal)) {
                // Get any list of deleted sections
                List<string> deletedSectionPaths = (List<string>)syncContext.GetState(this.ToString());
                // If nothing has been recorded in this context, the section passes.
                if (deletedSectionPaths != null) {
                    // Test if this section is an orphan of any deleted section
                    string sectionPath = ConfigurationHost.GetDeclarativePathFromObject(sourceObject);
                    foreach (string deletedSectionPath in deletedSectionPaths) {
                        // This is an ordinal prefix test, so a recorded path also matches any
                        // longer path that starts with the same characters: "a.b" matches
                        // "a.bc/d".
                        if (sectionPath.StartsWith(deletedSectionPath, StringComparison.Ordinal)) {
                            error = new FormattedTraceMessage(StringResources.SectionDeletionBlocked, new object[] { sectionPath });
                            sourceObject.Context.Trace(error);
                            processChildren = false;
                            // One match is enough, so the trace is written once per section.
                            break;
                        }
                    }
                }
            }
        }
        static void SafeAddValue(List<string> list, string val) {
            // Duplicates are refused by exact, case-insensitive comparison, not by regex.
            if (!ValueMatchesRegexList(val, list, /*caseInsensitive*/true)) { // Not included - Add it.
                list.Add(val);
            }
        }
        static void SafeRemoveValue(List<string> list, string val) {
            // RemoveAll drops every case-insensitive copy, and the loop's second test finds none
            // left. A name not present is ignored.
            while (ValueMatchesRegexList(val, list, /*caseInsensitive*/true)) {  // Included - Remove it.
                list.RemoveAll(item => val.Equals(item, StringComparison.OrdinalIgnoreCase));
            }            
        }
        static bool ValueMatchesRegexList(string val, List<string> list, bool caseInsensitive) {
            foreach (string rule in list) {
                // With caseInsensitive set, entries are compared as plain strings. An empty list
                // gives false.
                if (caseInsensitive) {
                    if (val.Equals(rule, StringComparison.OrdinalIgnoreCase)) {
                        return true;
                    }
                } else {
                    // Each entry is compiled as a case-sensitive regex and tested anywhere in the
                    // value. An invalid pattern therefore throws here, at match time, not in
                    // Initialize.
                    if (new Regex(rule).IsMatch(val)) { // path key matches schema path
                        return true;
                    }
                }
            }
            return false;
        }

        public override string ProviderName {
            get { return "SchemaSection"; }
        }

        public override string DisplayName {
            get { return StringResources.FriendlyNameRuleSchemaSection; }
        }

        public override string Description2 {
            get { return StringResources.DescriptionRuleSchemaSection; }
        }
    }
}
