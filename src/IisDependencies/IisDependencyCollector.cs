/*
 * Builds, caches and returns an XPath view of what an IIS configuration object tree depends on.
 * Invoke first looks for a navigator already cached on the source item under "DependencyInfo". If
 * there is none, it walks the item and its children depth-first and fills a DependencyInfoBuilder.
 * AddDependencyForIISObject sends each node, by name, to a helper that records application pools,
 * roles, handlers, type dependencies or component flags. The m_metaKeyExists field is reset before
 * the walk and set when a metabase or configuration node appears; if it stays false,
 * installed-component computation is switched off before the builder prunes unused entries and the
 * result is cached.
 */
using System;
using System.Globalization;
using System.Xml.XPath;
using Microsoft.Web.Deployment;
using Microsoft.Web.Deployment.Tracing;
using System.Collections.Generic;
using App.Attributes;
using Delimiters;
using Deployment.Resources;
using Steps;
using fn;
using fy;
using gv;
using ml;
using to;
using xg;
using yr;
using zz;

namespace IisDependencies {
    /// <summary>
    /// Collects the dependencies of an IIS configuration object tree.
    /// </summary>
    [Operation]
    internal class IisDependencyCollector : ExtensionMethodBase {
        #region Operation members

        public override string Name {
            get { return "getDependencies"; }
        }

        /// <summary>
        /// Returns a clone of the cached navigator, fresh or not, so callers never move the cached
        /// instance.
        /// </summary>
        public override object Invoke(SyncItem sourceObject, params object[] arguments) {
            // A null source item is rejected before the cache is consulted.
            if (sourceObject == null) {
                throw new ArgumentNullException("targetObject");
            }
            // The "DependencyInfo" key is shared with the SetCachedValue call below. A hit skips
            // the whole walk, so exclusion arguments passed on later calls for the same item do
            // not change the result.
            XPathNavigator dependencyDocumentNavigator = (XPathNavigator)sourceObject.GetCachedValue("DependencyInfo");
            if (dependencyDocumentNavigator != null) {
                return dependencyDocumentNavigator.Clone();
            }
            DependencyInfoBuilder dependenciesRoot = new DependencyInfoBuilder();
            List<string> excludeDependencies = new List<string>();
            // Each argument becomes an excluded dependency name through ToString, so the arguments
            // ("FTPServer", 5) give the names "FTPServer" and "5"; a null element makes ToString
            // throw NullReferenceException.
            foreach (object exclude in arguments) {
                excludeDependencies.Add(exclude.ToString());
            }
            // The builder is only told about exclusions when at least one argument was given.
            if (excludeDependencies.Count > 0) {
                dependenciesRoot.SetExcludedDependencies(excludeDependencies.ToArray());
            }

            // System information is fetched once from the source item and passed unchanged down
            // the entire recursive walk.
            XPathNavigator systemInformation = (XPathNavigator)sourceObject.Invoke("GetSystemInfo");
            // The flag is instance state set during the walk, so it must be cleared first;
            // otherwise a previous item's walk could leave it true and keep component computation
            // on.
            m_metaKeyExists = false;
            AddDependenciesForIISObject(sourceObject, new OperatingSystemInfo(systemInformation), dependenciesRoot);
            // No metaKey, appHostConfig, appPoolConfig or mergedSection node was seen anywhere in
            // the tree, so the builder is told not to compute installed components.
            if (!m_metaKeyExists) {
                dependenciesRoot.ShouldComputeInstalledComponents = false;
            }

            // Named dependencies are filled in from installed components first, and only then are
            // unused dependencies removed.
            dependenciesRoot.PopulateNamedDependenciesFromInstalledComponents();
            dependenciesRoot.RemoveUnusedDependencies();


            // The navigator is created only after population and pruning, so the cached document
            // reflects the final dependency set.
            XPathNavigator dependencyDocumentCreator = dependenciesRoot.CreateNavigator();
            sourceObject.SetCachedValue("DependencyInfo", dependencyDocumentCreator);
            return dependencyDocumentCreator.Clone();
        }

        public override string Description {
            get { return StringResources.GetDependenciesMethodDescription; }
        }

        public override string HelpText {
            get { return StringResources.MethodFriendlyNameGetDependencies; }
        }

        #endregion

        /// <summary>
        /// Recurses depth-first. A node with a link name is skipped unless that name is
        /// AppPoolExtension, ignoring case; a node with no link name is processed. dirPath and
        /// filePath nodes are skipped together with their whole subtrees. Both kinds of skip return
        /// before the node's own dependencies or its children are looked at.
        /// </summary>
        private void AddDependenciesForIISObject(SyncItem iisObject,
                                       OperatingSystemInfo systemInformation,
                                       DependencyInfoBuilder dependenciesRoot) {
            if (iisObject.LinkName != null
                && !iisObject.LinkName.Equals("AppPoolExtension",
                                  StringComparison.OrdinalIgnoreCase)) {
                return;
            }
            if (iisObject.Name == "dirPath" || iisObject.Name ==
                 "filePath") {
                return;
            }
            AddDependencyForIISObject(iisObject, dependenciesRoot);
            // Each child is disposed by the using block once its own subtree has been visited. The
            // item passed in at the top is not disposed here.
            foreach (SyncItem childObject in iisObject.GetChildren()) {
                using (childObject) {
                    AddDependenciesForIISObject(childObject, 
                                                systemInformation, 
                                                dependenciesRoot);
                }
            }
        }

        /// <summary>
        /// Dispatches one node by its exact, case-sensitive Name. The checks are separate ifs
        /// rather than an else-if chain, so one name can trigger two actions. A metaKey node both
        /// sets m_metaKeyExists and calls AddMetaKey. An appPoolConfig node both sets the flag and
        /// calls AddApplicationPools.
        /// </summary>
        private void AddDependencyForIISObject(SyncItem iisObject,
                                       DependencyInfoBuilder dependenciesRoot) {
            // During a walk the flag only moves from false to true; the leading test skips the
            // name comparisons once it is set.
            if (!m_metaKeyExists && (iisObject.Name == "metaKey"
                || iisObject.Name == "appHostConfig"
                || iisObject.Name == "appPoolConfig"
                || iisObject.Name == "mergedSection")) {
                m_metaKeyExists = true;
            }

            if (iisObject.Name == "metaProperty") {
                AddMetaProperty(iisObject, dependenciesRoot);
            }

            if (iisObject.Name == "metaKey") {
                AddMetaKey(iisObject, dependenciesRoot);
            }

            if (iisObject.Name == "application" 
                || iisObject.Name == "applicationDefaults") {
                AddApplication(iisObject, dependenciesRoot);
            }

            if (iisObject.Name == "applicationPools"
                || iisObject.Name == "appPoolConfig") {
                AddApplicationPools(iisObject, dependenciesRoot);
            }

            if (iisObject.Name == "handlers") {
                AddHandlers(iisObject, dependenciesRoot);
            }

            if (iisObject.Name == "modules") {
                AddModules(iisObject, dependenciesRoot);
            }

            if (iisObject.Name == "isapiCgiRestriction") {
                AddIsapiCgiRestriction(iisObject, dependenciesRoot);
            }

            if (iisObject.Name == "globalModules") {
                AddModuleImages(iisObject, dependenciesRoot);
            }
        }

        /// <summary>
        /// Special case for the application provider. We need to detect if the 
        /// source application has an application pool.
        /// </summary>
        private static void AddApplication(SyncItem iisObject,
                                    DependencyInfoBuilder dependenciesRoot) {
            ConfigAttribute appPoolProperty;
            // A pool reference is recorded only when the applicationPool attribute exists, is
            // non-empty and is included by the builder. It is recorded with the false flag and
            // this node's provider path, unlike the true flag and null path used for pools read
            // from pool collections and metabase AppPools keys.
            if (iisObject.Attributes.TryGetValue("applicationPool", 
                                            out appPoolProperty)
                && appPoolProperty.GetValue<string>().Length > 0
                && dependenciesRoot.IsNodeIncluded(StepKind.ApplicationPool, 
                                                  appPoolProperty.GetValue<string>())) {
                dependenciesRoot.AddDependency(appPoolProperty.GetValue<string>(), 
                                               false, 
                                               iisObject.ProviderPath);
            }
        }

        /// <summary>
        /// Reads an applicationPools or appPoolConfig node as a collection. The two
        /// MoveToFirstChild calls go two levels down from the navigator's start, and the loop then
        /// walks the siblings at that level. Each position's UnderlyingObject is cast to SyncItem,
        /// so an object of another type throws InvalidCastException.
        /// </summary>
        private static void AddApplicationPools(SyncItem iisObject,
                                     DependencyInfoBuilder dependenciesRoot) {
            XPathNavigator appPoolsCollection = iisObject.CreateNavigator();
            // A node that yields no navigator contributes nothing.
            if (appPoolsCollection == null) {
                return;
            }

            if (appPoolsCollection.MoveToFirstChild() && appPoolsCollection.MoveToFirstChild()) {
                do {
                    var addNode = (SyncItem)appPoolsCollection.UnderlyingObject;
                    ConfigAttribute nameProperty;
                    // Only entries named add with a non-empty, included name are recorded, each
                    // with the true flag and no source path; entries with any other element name
                    // are skipped.
                    if (addNode.Name == "add"
                        && addNode.Attributes.TryGetValue("name", 
                                                     out nameProperty)
                        && nameProperty.GetValue<string>().Length > 0 
                        && dependenciesRoot.IsNodeIncluded(StepKind.ApplicationPool,
                                                  nameProperty.GetValue<string>())) {
                        dependenciesRoot.AddDependency(
                            nameProperty.GetValue<string>(), true, null
                            );
                    }
                }
                while (appPoolsCollection.MoveToNext());
            }
        }

        /// <summary>
        /// Handles metabase keys by provider path, compared ignoring case. The FTP service key
        /// records the FTPServer role against that path. A key under the AppPools key records the
        /// pool named by the fifth path segment.
        /// </summary>
        private static void AddMetaKey(SyncItem iisObject,
                                     DependencyInfoBuilder dependenciesRoot) {
            string iisKeyPath = iisObject.ProviderPath;

            if (iisKeyPath.Equals("/LM/MSFTPSVC", StringComparison.OrdinalIgnoreCase)
                && dependenciesRoot.IsNodeIncluded(StepKind.Role, "FTPServer")) {
                dependenciesRoot.AddDependency(
                    "FTPServer", iisKeyPath
                    );
            } else if (iisKeyPath.StartsWith("/LM/W3SVC/APPPOOLS/", 
                           StringComparison.OrdinalIgnoreCase)) {
                /* 
                 * example path : /LM/W3SVC/AppPools/test
                 * split with / and look at the element at index 4 to get apppool name
                 */
                string[] keyPathParts = iisKeyPath.Split('/');
                // Keys deeper than the pool itself, such as /LM/W3SVC/AppPools/test/x, still give
                // test at index 4.
                if (keyPathParts.Length >= 5 
                    && dependenciesRoot.IsNodeIncluded(StepKind.ApplicationPool, keyPathParts[4])) {
                    dependenciesRoot.AddDependency(
                        keyPathParts[4], true, null
                        );
                }
            }
        }

        /// <summary>
        /// Maps one metabase property to dependencies. Only properties under /LM/W3SVC are
        /// considered, and those under /LM/W3SVC/INFO are ignored. The property is wrapped in a
        /// SyncAttribute and matched by Name, case-sensitively, through an else-if chain, so at
        /// most one branch runs. Several branches also require the target role or pool to be
        /// included in the builder.
        /// </summary>
        private static void AddMetaProperty(SyncItem iisObject,
                                     DependencyInfoBuilder dependenciesRoot) {
            string keyPath = iisObject.ProviderPath;
            if (!keyPath.StartsWith("/LM/W3SVC", 
                    StringComparison.OrdinalIgnoreCase) 
                || keyPath.StartsWith("/LM/W3SVC/INFO", 
                                      StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            var propBag = new SyncAttribute(iisObject);
            if (propBag == null) { return; }

            // The serialized text of ScriptMaps and WebSvcExtRestrictionList holds several entries
            // separated by null characters, and the split yields one string per entry.
            if (propBag.Name.Equals("ScriptMaps", 
                                           StringComparison.Ordinal)) {                       
                AddScriptMaps(propBag.SerializeValueText().Split(new char[] { '\0' }), 
                              dependenciesRoot, 
                              keyPath);
            }
            else if (propBag.Name.Equals("WebSvcExtRestrictionList", 
                                                StringComparison.Ordinal)) {                        
                AddWebSvcExtRestrictions(propBag.SerializeValueText().Split(new char[] { '\0' }), 
                                         dependenciesRoot);
            }
            else if (propBag.Name.Equals("HttpRedirect", 
                                                StringComparison.Ordinal)
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role,
                                                       "HttpRedirect")) {                      
                dependenciesRoot.AddDependency(
                    "HttpRedirect", keyPath
                    );
            }
            else if (propBag.Name.Equals("AuthFlags", 
                                                StringComparison.Ordinal)) {
                // AuthFlags is parsed as an unsigned decimal in the invariant culture, so a
                // non-numeric value throws FormatException. Each enabled bit that AuthFlagMasks
                // reports adds its own role, so one value can add several. For example, a value
                // with both the anonymous and basic bits set records AnonymousAuthentication and
                // BasicAuthentication against the key path.
                UInt32 authFlagInt = UInt32.Parse(propBag.Value.ToString(), 
                                                  CultureInfo.InvariantCulture);

                if (AuthFlagMasks.IsAnonymousAuthenticationEnabled(authFlagInt)
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role,
                                                      "AnonymousAuthentication")) {
                    dependenciesRoot.AddDependency(
                        "AnonymousAuthentication", keyPath
                        );
                }
                if (AuthFlagMasks.IsBasicAuthenticationEnabled(authFlagInt)
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role,
                                                       "BasicAuthentication")) {
                    dependenciesRoot.AddDependency("BasicAuthentication", keyPath);
                }
                if (AuthFlagMasks.IsNTAuthenticationEnabled(authFlagInt)
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role,
                                                       "WindowsAuthentication")) {
                    dependenciesRoot.AddDependency(
                        "WindowsAuthentication", keyPath
                        );
                }
                if (AuthFlagMasks.IsMD5AuthenticationEnabled(authFlagInt)
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role,
                                                      "DigestAuthentication")) {
                    dependenciesRoot.AddDependency(
                        "DigestAuthentication", keyPath
                        );
                }
                if (AuthFlagMasks.IsPassportAuthenticationEnabled(authFlagInt)
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role,
                                                      "PassportAuthentication")) {
                    dependenciesRoot.AddDependency(
                        "PassportAuthentication", keyPath
                        );
                }
            }
            else if (propBag.Name.Equals("HcDoDynamicCompression", 
                                                StringComparison.Ordinal)) {               
                // A value of zero returns without setting any flag. A nonzero value sets a dynamic
                // compression flag, and the key path chooses which one; the static branch below
                // does the same with false.
                if (UInt32.Parse(propBag.Value.ToString(), 
                                 CultureInfo.InvariantCulture) == 0) {
                    return;
                }
                UpdateHcDoCompressionDependencyKey(keyPath, true, dependenciesRoot);
            }
            else if (propBag.Name.Equals("HcDoStaticCompression", 
                                                StringComparison.Ordinal)) {
                if (UInt32.Parse(propBag.Value.ToString(), 
                                 CultureInfo.InvariantCulture) == 0) {
                    return;
                }
                UpdateHcDoCompressionDependencyKey(keyPath, false, dependenciesRoot);
            }
            else if (propBag.Name.Equals("FrontPageWeb", 
                                                StringComparison.Ordinal)
                    && UInt32.Parse(propBag.Value.ToString(),
                                    CultureInfo.InvariantCulture) != 0
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role, 
                                                      "FrontPageServerExtensions")) {
                // FrontPageWeb must parse to a nonzero number. Because the parse sits inside the
                // condition, a non-numeric value throws FormatException for this property name.
                dependenciesRoot.AddDependency(
                    "FrontPageServerExtensions", keyPath
                    );
            }
            else if (propBag.Name.Equals("IPSecurity",
                                                StringComparison.Ordinal)
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role, 
                                                      "IPSecurity")) {
                dependenciesRoot.AddDependency(
                    "IPSecurity", keyPath
                    );
            }
            else if (propBag.Name.Equals("AppPoolId",
                                                StringComparison.Ordinal)
                    && dependenciesRoot.IsNodeIncluded(StepKind.ApplicationPool, 
                                                      propBag.Value.ToString())) {
                // AppPoolId records the named pool as a reference from this key, using the false
                // flag and source path in the same way as AddApplication.
                dependenciesRoot.AddDependency(
                    propBag.Value.ToString(), false, keyPath
                    );
            }
            else if (propBag.Name.Equals("FilterLoadOrder",
                                    StringComparison.Ordinal)
                    && dependenciesRoot.IsNodeIncluded(StepKind.Role,
                                                      "ISAPIFilter")
                    && iisObject.Parent != null) {
                // The property value is split on commas, and each trimmed, non-blank name becomes
                // an ISAPIFilter dependency under the parent key's path. For example, parent
                // /LM/W3SVC/Filters with value "f1, f2,," gives /LM/W3SVC/Filters/f1 and
                // /LM/W3SVC/Filters/f2.
                string parentPath = iisObject.Parent.ProviderPath;
                string[] parts = propBag.Value.ToString().Split(
                    new char[] { ',' }
                    );

                foreach (var filterName in parts) {
                    string trimmedName = filterName.Trim();
                    if (!string.IsNullOrEmpty(trimmedName)) {
                        dependenciesRoot.AddDependency("ISAPIFilter",
                                      parentPath + "/" + trimmedName);
                    }
                }
            }
            else if (propBag.Name.Equals("Mimemap",StringComparison.Ordinal) && 
                    keyPath.Equals("/LM/W3SVC/MIMEMAP",StringComparison.OrdinalIgnoreCase)) {
                    // Only the MIME map at /LM/W3SVC/MIMEMAP (path compared ignoring case) raises
                    // this flag for later component computation; Mimemap properties at other keys
                    // add nothing.
                    dependenciesRoot.ShouldComputeComponentsForMimeMaps = true;
                }
        }

        /// <summary>
        /// Collects name-to-image pairs from a globalModules collection, walking the same
        /// two-levels-down siblings as AddApplicationPools. An add entry is mapped only when both
        /// name and image exist and are non-empty.
        /// </summary>
        private static void AddModuleImages(SyncItem iisObject, 
                                     DependencyInfoBuilder dependenciesRoot) {
            XPathNavigator globalModulesCollection = iisObject.CreateNavigator();
            if (globalModulesCollection == null) {
                return;
            }

            if (globalModulesCollection.MoveToFirstChild() 
                && globalModulesCollection.MoveToFirstChild()) {
                do {
                    var addNode = (SyncItem)globalModulesCollection.UnderlyingObject;
                    ConfigAttribute name, image;
                    if (addNode.Name == "add"
                        && addNode.Attributes.TryGetValue("name", 
                                                    out name)
                        && name.GetValue<string>().Length > 0
                        && addNode.Attributes.TryGetValue("image", 
                                                    out image)
                        && image.GetValue<string>().Length > 0) {
                        dependenciesRoot.AddModuleImageToModuleMappings(
                            name.GetValue<string>(), image.GetValue<string>()
                            );
                    }
                }
                while (globalModulesCollection.MoveToNext());
            }
        }

        /// <summary>
        /// Reads handler mappings. An add entry with a non-empty scriptProcessor becomes a known
        /// handler only when its modules attribute is IsapiModule or CgiModule, ignoring case.
        /// Entries without a non-empty scriptProcessor instead record a type dependency when
        /// modules is ManagedPipelineHandler and type is non-empty.
        /// </summary>
        private static void AddHandlers(SyncItem iisObject, 
                                        DependencyInfoBuilder dependenciesRoot) {
            ConfigAttribute handlerName, moduleName, platformName;
            XPathNavigator handlersCollection = iisObject.CreateNavigator();
            if (handlersCollection == null) {
                return;
            }

            if (handlersCollection.MoveToFirstChild() && handlersCollection.MoveToFirstChild()) {
                do {
                    SyncItem addNode = (SyncItem)handlersCollection.UnderlyingObject;
                    if (addNode.Name == "add") {
                        if (addNode.Attributes.TryGetValue("scriptProcessor", 
                                                      out handlerName)
                            && handlerName.GetValue<string>().Length > 0) {
                                // For example, modules="CgiModule" with scriptProcessor="c:\x.exe"
                                // records c:\x.exe as a Cgi handler. With
                                // modules="StaticFileModule", or no modules at all, the kind stays
                                // Unspecified and nothing is recorded.
                                ScriptEngineKind moduleKind = ScriptEngineKind.Unspecified;
                                if (addNode.Attributes.TryGetValue("modules", 
                                                              out moduleName)
                                    && moduleName.GetValue<string>().Length > 0) {
                                    if (moduleName.GetValue<string>().Equals(
                                            "IsapiModule",
                                            StringComparison.OrdinalIgnoreCase)) {
                                        moduleKind = ScriptEngineKind.Isapi;
                                    } else if (moduleName.GetValue<string>().Equals(
                                               "CgiModule",
                                               StringComparison.OrdinalIgnoreCase)) {
                                        moduleKind = ScriptEngineKind.Cgi;
                                    }
                                }
                                if (moduleKind == ScriptEngineKind.Cgi || moduleKind == ScriptEngineKind.Isapi) {
                                    dependenciesRoot.AddHandler(handlerName.GetValue<string>(),
                                                                     isKnownHandler: true,
                                                                 isKnownStaticHandler: false,
                                                                     sourcePath: addNode.ProviderPath,
                                                                     kind: moduleKind);
                                }
                        }                        
                        else if (addNode.Attributes.TryGetValue("modules", 
                                       out handlerName) 
                                    && handlerName.GetValue<string>().Length > 0
                                    && handlerName.GetValue<string>().Equals(
                                                "ManagedPipelineHandler", 
                                                StringComparison.OrdinalIgnoreCase)
                                    && addNode.Attributes.TryGetValue("type", out platformName)
                                    && platformName.GetValue<string>().Length > 0) {
                            dependenciesRoot.AddTypeDependency(platformName.GetValue<string>(), 
                                                           addNode.ProviderPath);
                        }
                    }
                } while (handlersCollection.MoveToNext());
            }
        }

        /// <summary>
        /// Records a type dependency for each add entry under modules that has a non-empty type,
        /// with the entry's provider path as the source. Entries without a type are skipped.
        /// </summary>
        private static void AddModules(SyncItem iisObject,
                                     DependencyInfoBuilder dependenciesRoot) {
            XPathNavigator modulesCollection = iisObject.CreateNavigator();
            if (modulesCollection == null) {
                return;
            }

            ConfigAttribute nativeModuleType;
            if (modulesCollection.MoveToFirstChild() && modulesCollection.MoveToFirstChild()) {
                do {
                    var addNode = (SyncItem)modulesCollection.UnderlyingObject;
                    if (addNode.Name == "add" 
                        && addNode.Attributes.TryGetValue("type", 
                                                     out nativeModuleType)
                        && nativeModuleType.GetValue<string>().Length > 0) {
                        dependenciesRoot.AddTypeDependency(nativeModuleType.GetValue<string>(),
                                                     addNode.ProviderPath);
                    }
                }
                while (modulesCollection.MoveToNext());
            }
        }

        /// <summary>
        /// Works in two steps. First, the notListedIsapisAllowed and notListedCgisAllowed
        /// attributes, when present, set the restriction mode for unlisted ISAPI and CGI paths.
        /// Then each add entry with non-empty path and allowed attributes becomes a handler.
        /// Boolean.Parse accepts only true or false, ignoring case and surrounding whitespace, and
        /// throws FormatException for anything else.
        /// </summary>
        private static void AddIsapiCgiRestriction(SyncItem iisObject,
                                            DependencyInfoBuilder dependenciesRoot) {
            ConfigAttribute notListedIsapiAllowedProperty, notListedCgiAllowedProperty;
            if (iisObject.Attributes.TryGetValue("notListedIsapisAllowed",
                                            out notListedIsapiAllowedProperty)) {
                dependenciesRoot.SetIsapiCgiRestrictionMode(
                    isIsapi:true,
                    isAllowed:Boolean.Parse(notListedIsapiAllowedProperty.GetValue<string>()));
            }
            if (iisObject.Attributes.TryGetValue("notListedCgisAllowed", 
                                            out notListedCgiAllowedProperty)) {
                dependenciesRoot.SetIsapiCgiRestrictionMode(
                    isIsapi:false,
                    isAllowed:Boolean.Parse(notListedCgiAllowedProperty.GetValue<string>()));
            }

            ConfigAttribute path, allowed;
            // The two mode attributes are applied even when no navigator is available; only the
            // entry list depends on it.
            XPathNavigator restrictionsCollection = iisObject.CreateNavigator();
            if (restrictionsCollection == null) {
                return;
            }

            if (restrictionsCollection.MoveToFirstChild() 
                && restrictionsCollection.MoveToFirstChild()) {
                do {
                    SyncItem addNode = (SyncItem)restrictionsCollection.
                                                                   UnderlyingObject;
                    if (addNode.Name == "add" 
                        && addNode.Attributes.TryGetValue("path", 
                                                      out path)
                        && path.GetValue<string>().Length > 0
                        && addNode.Attributes.TryGetValue("allowed", 
                                    out allowed)
                        && allowed.GetValue<string>().Length > 0) {
                        bool allowedValue = Boolean.Parse(allowed.GetValue<string>());
                        // Judging by the named calls elsewhere, these positional arguments are
                        // isKnownHandler false, isKnownStaticHandler set to the entry's allowed
                        // value, no sourcePath and an unspecified kind.
                        dependenciesRoot.AddHandler(path.GetValue<string>(),
                                                      false,
                                                      allowedValue,
                                                      null,
                                                      ScriptEngineKind.Unspecified);
                    }
                }
                while (restrictionsCollection.MoveToNext());
            }
        }

        /// <summary>
        /// Sets one of four component flags from the key path and the dynamic/static choice. The
        /// Parameters prefix is tested first because it also begins with the shorter Compression
        /// prefix; in the other order, parameter keys would set the Http flags. For example,
        /// /LM/W3SVC/Filters/Compression/Parameters/x with true sets the dynamic flag, while
        /// /LM/W3SVC/Filters/Compression/gzip with false sets the Http static flag. Paths matching
        /// neither prefix set nothing.
        /// </summary>
        private static void UpdateHcDoCompressionDependencyKey(string keyPath, 
                                                              bool compressPath, 
                                                              DependencyInfoBuilder dependenciesRoot) {
            if (keyPath.StartsWith(
                    "/LM/W3SVC/Filters/Compression/Parameters/", 
                    StringComparison.OrdinalIgnoreCase)) {
                if (compressPath) {
                    dependenciesRoot.ShouldComputeComponentsForDynamicCompression = true;
                    return;
                }
                dependenciesRoot.ShouldComputeComponentsForStaticCompression = true;
                return;
            } 
            if (keyPath.StartsWith(
                 "/LM/W3SVC/Filters/Compression/",
                 StringComparison.OrdinalIgnoreCase)) {
                if (compressPath) {
                    dependenciesRoot.ShouldComputeComponentsForHttpDynamicCompression = true;
                    return;
                }
                dependenciesRoot.ShouldComputeComponentsForHttpStaticCompression = true;
            }
        }

        /// <summary>
        /// Each script map entry is split on the separators in PathSeparators.CommaChars, and its
        /// second field is recorded as a known handler for the key path. Entries with fewer than
        /// two fields are skipped, including the empty strings the null-character split can
        /// produce.
        /// </summary>
        private static void AddScriptMaps(string[] scriptMaps, 
                                            DependencyInfoBuilder dependenciesRoot, 
                                            string sourcePath) {
            foreach (var scriptMap in scriptMaps) {
                string[] parts = scriptMap.Split(PathSeparators.CommaChars);
                if (parts.Length < 2) { continue; }

                string handlerName = parts[1];
                dependenciesRoot.AddHandler(handlerName, isKnownHandler: true, 
                                            isKnownStaticHandler: false, 
                                            sourcePath: sourcePath,
                                            kind: ScriptEngineKind.Unspecified);
            }
        }

        /// <summary>
        /// Each entry adds its second field as a handler path that is not a known handler. The
        /// third AddHandler argument is true only when the first field is exactly "1", so any other
        /// first field such as "0" gives false. Entries with fewer than two fields are skipped, and
        /// a null array returns at once.
        /// </summary>
        private static void AddWebSvcExtRestrictions(string[] restrictions, 
                                                    DependencyInfoBuilder dependenciesRoot) {
            if (restrictions == null) { return; }

            foreach (string ext in restrictions) {
                string[] parts = ext.Split(PathSeparators.CommaChars);
                if (parts.Length < 2) { continue; }

                string path = parts[1];
                string allowedString = parts[0];
                dependenciesRoot.AddHandler(path, false, allowedString == "1", null,
                                                ScriptEngineKind.Unspecified);
            }
        }

        #region Private members
        /// <summary>
        /// Set during a walk by AddDependencyForIISObject and read afterwards by Invoke to decide
        /// whether installed components are computed; Invoke clears it before each walk.
        /// </summary>
        bool m_metaKeyExists = false;
        #endregion
    }
}
