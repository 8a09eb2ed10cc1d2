/*
 * Decides which IIS components and ASP.NET versions the deployed configuration depends on, and
 * reports those the destination server lacks. As the sync engine calls AddChild and Update for
 * each destination item, ValidateComponent routes the item to checks that set flags in
 * ComponentMap (indexed like IisComponentRegistry.ComponentInfos) or add versions to
 * DotNetFrameworkMinorVersions. Compression is tracked through four booleans instead, because a
 * compression component counts only once both its scheme-level and URL-level setting are on.
 * PostSync then fills in missing compression halves from the server's own configuration, walks the
 * gathered flags and versions, and traces one warning per missing dependency or a single passed
 * message.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using App.Attributes;
using App.IisFilters;
using App.IisVersions;
using AspNet;
using ComMetadata;
using Delimiters;
using Deployment.Iis;
using Deployment.Resources;
using Deployment.Session;
using SetCollections;
using SyncEngine;
using TargetAttributes;
using fy;
using fz;
using kc;
using ml;
using Interop.MetadataAccess;
using yr;

namespace IisDependencyChecks {
    [EnumTarget]
    internal class CompressionDependencyCheck : SyncRule {
        /// <summary>
        /// Set when a deployed httpCompression scheme, or a metabase value under the compression
        /// filter path, turns static compression on; EvaluateServiceSettings pairs it with
        /// doUrlStaticCompressionSet.
        /// </summary>
        private bool doStaticCompressionSet;
        private bool doDynamicCompressionSet;

        /// <summary>
        /// URL-level counterparts, set from the urlCompression section or the metabase Parameters
        /// path; a compression component is flagged only when the scheme flag and this flag of the
        /// same kind both end up true.
        /// </summary>
        private bool doUrlStaticCompressionSet;
        private bool doUrlDynamicCompressionSet;

        /// <summary>
        /// Positions in IisComponentRegistry.ComponentInfos; each check writes true into
        /// ComponentMap at one of these, so PostSync looks the component up by the same index.
        /// </summary>
        private const int BasicAuthIndex = 1;
        private const int WindowsAuthIndex = 2;
        private const int DigestAuthIndex = 3;
        private const int PassportAuthIndex = 4;
        private const int AspNet20IsapiIndex = 5;
        private const int AspIndex = 7;
        private const int FtpServerIndex = 13;
        private const int DynamicCompressionIndex = 14;
        private const int StaticCompressionIndex = 15;
        private const int IpSecurityIndex = 16;
        private const int HttpRedirectIndex = 19;
        private const int IsapiFilterIndex = 23;
        private const int AspNet20ModuleIndex = 27;
        private const int ServerSideIncludeIndex = 32;
        private const int FrontPageIndex = 35;
        private const int WebDavIndex = 36;
        private const int CertificateIndex = 37;

        #region Contract Members
        /// <summary>
        /// Level given to every dependency warning PostSync traces; the final passed message is
        /// built without it.
        /// </summary>
        TraceLevel traceLevel = TraceLevel.Warning;
        #endregion

        #region Component State
        /// <summary>
        /// One flag per registered component, sized from the registry so any registry index fits;
        /// flags are only ever set to true and never cleared for the life of the rule instance.
        /// </summary>
        private bool[] ComponentMap = new bool[IisComponentRegistry.ComponentInfos.Length];
        /// <summary>
        /// ASP.NET version prefixes such as "v2.0" or "v4.0" found in handlers, script maps and
        /// global modules, compared case-insensitively; PostSync checks each against
        /// AspNetVersionRegistry.
        /// </summary>
        private SetCollection<string> DotNetFrameworkMinorVersions = new SetCollection<string>(StringComparer.OrdinalIgnoreCase);
        #endregion

        public override double Priority {
            get {
                return 0.80;
            }
        }

        public override bool IsEnabled {
            get {
                return true;
            }
        }

        public override string DisplayName {
            get {
                return StringResources.FriendlyNameRuleDependencyCheckInUse;
            }
        }

        public override string Description2 {
            get {
                return StringResources.DescriptionRuleDependencyCheckInUse;
            }
        }

        public override string ProviderName {
            get {
                return "DependencyCheckInUse";
            }
        }

        #region Processing
        /// <summary>
        /// Returns true, meaning skip, for deletions and whenever
        /// IisVersionChecks.ShouldSkipFileValidation returns false for the context credentials, so
        /// the checks run only for non-delete items when that call returns true.
        /// </summary>
        static bool SkipProcess(SyncItem processObject) {
            if (processObject.IsDelete || !IisVersionChecks.ShouldSkipFileValidation(processObject.Context.Credentials)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Added items have no source counterpart, so ValidateComponent receives a null source and
        /// every setting found on the child counts as new.
        /// </summary>
        public override void AddChild(SyncContext context, SyncItem parent, ref SyncItem child, ref bool skipChild) {
            if (SkipProcess(context.DestinationObject)) {
                return;
            }

            ValidateComponent(child, null);
        }

        /// <summary>
        /// Passing the source lets the authentication and compression checks flag only settings the
        /// update turns on, not ones the source already had on.
        /// </summary>
        public override void Update(SyncContext context, SyncItem source, ref SyncItem dest, ref bool skipChildren) {
            if (SkipProcess(context.DestinationObject)) {
                return;
            }

            ValidateComponent(dest, source);
        }

        /// <summary>
        /// Runs once after all items have been seen, so the flags gathered by AddChild and Update
        /// are complete before they are evaluated.
        /// </summary>
        public override void PostSync(SyncContext context) {
           bool componentsOk = true;
           bool done = false;

            if (SkipProcess(context.DestinationObject)) {
                return;
            }

            DeploymentContext log = context.DestinationObject.Context;
            // Must run before the loop, since it is the only place ComponentMap is set at
            // StaticCompressionIndex and DynamicCompressionIndex.
            EvaluateServiceSettings(log);

            // done is set on every pass, so when the registry has any entries the passed message
            // depends only on componentsOk.
            for (int i = 0; i < ComponentMap.Length; i++) {
                done = true;
                if (ComponentMap[i]) {
                    // Components Windows can install are reported only if absent; among the other
                    // flagged components only WebDAV and FrontPage (unsupported by the tool) and
                    // Passport (unsupported by IIS) are reported, and any other non-installable
                    // flag produces no message.
                    if (IisComponentRegistry.ComponentInfos[i].WindowsInstallable()) {
                        // if it's windows native component, make sure it's installed
                        if (!IisComponentRegistry.ComponentInfos[i].IsInstalled()) {
                            log.Trace(new App.Tracing.FormattedTraceMessage(traceLevel, StringResources.DependencyCheckComponentInUse, new object[] { IisComponentRegistry.ComponentInfos[i].Name }));
                            componentsOk = false;
                        }
                    }
                    else if (i == WebDavIndex || i == FrontPageIndex) {
                        log.Trace(new App.Tracing.FormattedTraceMessage(traceLevel, StringResources.DependencyCheckNonSupportedFeatureByTool, new object[] { IisComponentRegistry.ComponentInfos[i].Name }));
                        componentsOk = false;
                    }
                    else if (i == PassportAuthIndex) {
                        log.Trace(new App.Tracing.FormattedTraceMessage(traceLevel, StringResources.DependencyCheckNonSupportedFeatureByIIS, new object[] { IisComponentRegistry.ComponentInfos[i].Name }));
                        componentsOk = false;
                    }
                }
            }

            // Each collected version prefix is looked up among installed ASP.NET versions; a
            // missing one is traced and fails the check.
            if (DotNetFrameworkMinorVersions.Count > 0) {
                done = true;
                AspNetVersionRegistry utility = new AspNetVersionRegistry();
                foreach (string minorVersion in DotNetFrameworkMinorVersions.Items) {
                    if (!utility.HasVersion(minorVersion)) {
                        log.Trace(new App.Tracing.FormattedTraceMessage(traceLevel, StringResources.DependencyCheckAspnetComponentInUse, new object[] { minorVersion }));
                        componentsOk = false;
                    }
                }
            }

            // The passed message goes out only when no warning above was traced.
            if (done && componentsOk) {
                log.Trace(new TraceMessages.FormattedTraceMessage(StringResources.DependencyCheckResultPassed, new object[] { ProviderName }));
            }
        }

        /// <summary>
        /// Completes the compression pairs: if one half of a pair was seen during the sync, the
        /// other half is read from the server's existing configuration, so a setting already on at
        /// server level still counts. Example: a deployed urlCompression item turns
        /// doStaticCompression on, the server's httpCompression scheme already has it on, so both
        /// flags end true and the static compression component is flagged. If neither half was
        /// seen, the server is not queried.
        /// </summary>
        void EvaluateServiceSettings(DeploymentContext log) {
            if (doStaticCompressionSet || doUrlStaticCompressionSet) {

                if (!doStaticCompressionSet)
                {
                   doStaticCompressionSet = IsHttpCompressionSettingSet(log, "doStaticCompression");
                }

                if (!doUrlStaticCompressionSet)
                {
                   doUrlStaticCompressionSet = IsUrlCompressionSettingSet(log, "doStaticCompression");
                }

                if (doStaticCompressionSet && doUrlStaticCompressionSet) {
                    ComponentMap[StaticCompressionIndex] = true;
                }
            }

            if (doDynamicCompressionSet || doUrlDynamicCompressionSet) {

                if (!doDynamicCompressionSet)
                {
                   doDynamicCompressionSet = IsHttpCompressionSettingSet(log, "doDynamicCompression");
                }

                if (!doUrlDynamicCompressionSet)
                {
                   doUrlDynamicCompressionSet = IsUrlCompressionSettingSet(log, "doDynamicCompression");
                }

                if (doDynamicCompressionSet && doUrlDynamicCompressionSet) {
                    ComponentMap[DynamicCompressionIndex] = true;
                }
            }
        }

        /// <summary>
        /// Reads the server-wide httpCompression section at MACHINE/WEBROOT/APPHOST and returns
        /// true as soon as any child node named scheme has the given boolean property on; a null
        /// section or no such scheme gives false.
        /// </summary>
        private static bool IsHttpCompressionSettingSet(DeploymentContext log, string settingName)
        {
           bool isSettingSet = false;

           ConfigurationElement2 compressionSection = ConfigurationHost.GetInstance(log).AdminManager.GetAdminSection("system.webServer/httpCompression", "MACHINE/WEBROOT/APPHOST");

           if (compressionSection != null)
           {
              try
              {
                 // Each child and its property are released in their own finally blocks, so the
                 // break below still releases them before the section itself is released.
                 for (int i = 0; i < compressionSection.OwnerNode.Count; i++)
                 {
                    ConfigurationElement2 scheme = compressionSection.OwnerNode[i];
                    if (scheme == null)
                    {
                       continue;
                    }

                    try
                    {
                       // alias for schemes/scheme
                       if (scheme.NodeName == "scheme")
                       {
                          IComMetadata prop = scheme.GetPropertyByName(settingName);
                          if (prop != null)
                          {
                             try
                             {
                                // The value is cast straight to bool, so a non-boolean value
                                // throws; the finally blocks still release the COM objects on the
                                // way out.
                                if ((bool) prop.Value)
                                {
                                   isSettingSet = true;
                                   break;
                                }
                             }
                             finally
                             {
                                aag.ComObjects.Release(prop);
                             }
                          }
                       }
                    }
                    finally
                    {
                       aag.ComObjects.Release(scheme);
                    }
                 }
              }
              finally
              {
                 aag.ComObjects.Release(compressionSection);
              }
           }

           return isSettingSet;
        }

        /// <summary>
        /// Reads one boolean property directly off the server-wide urlCompression section; a null
        /// section gives false.
        /// </summary>
        private static bool IsUrlCompressionSettingSet(DeploymentContext log, string settingName)
        {

           bool isSettingSet = false;

           ConfigurationElement2 urlCompressionSection = ConfigurationHost.GetInstance(log).AdminManager.GetAdminSection("system.webServer/urlCompression", "MACHINE/WEBROOT/APPHOST");

           if (urlCompressionSection != null)
           {
              try
              {
                 // The value is cast straight to bool; the section is released in finally whether
                 // the cast succeeds or throws.
                 if ((bool) urlCompressionSection.Properties[settingName].Value)
                 {
                    isSettingSet = true;
                 }
              }
              finally
              {
                 aag.ComObjects.Release(urlCompressionSection);
              }
           }

           return isSettingSet;
        }

        /// <summary>
        /// The metaProperty, metaKey, handlers and globalModules checks are gated here by item
        /// name, while the others are always called and filter by name themselves, so one item can
        /// reach several checks; the source is passed on only to the metabase and compression
        /// checks.
        /// </summary>
        void ValidateComponent(SyncItem obj, SyncItem source) {
            if (obj.Name == "metaProperty") {
                ValidateMetaProperty(obj, source);
            }

            if (obj.Name == "metaKey") {
                ValidateMetaKey(obj);
            }

            if (obj.Name == "add" && obj.Parent != null && obj.Parent.Name == "handlers") {
                ValidateHandlers(obj);
            }

            ValidateHttpCert(obj);

            ValidateAuthentication(obj);
            ValidateRedirect(obj);
            ValidateIsapiFilters(obj);
            ValidateCompression(obj, source);

            if (obj.Name == "add" && obj.Parent != null && obj.Parent.Name == "globalModules") {
                ValidateGlobalModules(obj);
            }
        }

        /// <summary>
        /// httpCert flags the certificate component only when its sslFlags value ANDed with 2
        /// equals 2; any certStoreSettings item flags it unconditionally.
        /// </summary>
        void ValidateHttpCert(SyncItem obj) {
            if (string.Equals(obj.Name, "httpCert", StringComparison.OrdinalIgnoreCase)) {
                ConfigAttribute prop;
                if (obj.Attributes.TryGetValue("sslFlags", out prop) && (prop.GetValue<long>() & 2) == 2) {
                    ComponentMap[CertificateIndex] = true;
                }
            } else if (string.Equals(obj.Name, "certStoreSettings", StringComparison.OrdinalIgnoreCase)) {
                ComponentMap[CertificateIndex] = true;
            }
        }

        /// <summary>
        /// Metabase keys under the /LM/MSFTPSVC path flag the FTP server component; the prefix
        /// match ignores case.
        /// </summary>
        void ValidateMetaKey(SyncItem obj) {
            if (obj.ProviderPath.StartsWith("/LM/MSFTPSVC", StringComparison.OrdinalIgnoreCase)) {
                ComponentMap[FtpServerIndex] = true;
            }
        }

        /// <summary>
        /// Only web-service metabase properties are checked: the path must start with /LM/W3SVC and
        /// not with /LM/W3SVC/INFO. Each check below compares the property name and returns without
        /// effect when it does not match.
        /// </summary>
        void ValidateMetaProperty(SyncItem obj, SyncItem source) {
            string objPath = obj.ProviderPath;
            if (!objPath.StartsWith("/LM/W3SVC", StringComparison.OrdinalIgnoreCase) || objPath.StartsWith("/LM/W3SVC/INFO", StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            SyncAttribute e = new SyncAttribute(obj);

            ValidateAuthFlags(e, source);
            ValidateFrontPageS(e);
            ValidateScriptMap(e);
            ValidateIisModule(e, "HttpRedirect", HttpRedirectIndex);
            ValidateIisModule(e, "IPSecurity", IpSecurityIndex);
            ValidateFilterLoadOrder(e);
            ValidateCompressionMetabase(e, objPath);
        }

        /// <summary>
        /// Flags a global module either by exact module name from
        /// IisComponentRegistry.ComponentMaps or, failing that, by the path of an ASP.NET webengine
        /// image; the first match returns, so one module sets at most one entry by name.
        /// </summary>
        void ValidateGlobalModules(SyncItem obj) {
            ConfigAttribute name, image;
            if (obj.Attributes.TryGetValue("name", out name) && name.GetValue<string>().Length > 0) {
                // code designed so we can cleanly enable more modules
                foreach (Microsoft.Web.Deployment.DependencyComponent.ComponentMap aspnetMod in IisComponentRegistry.ComponentMaps) {
                    if (name.GetValue<string>().Equals(aspnetMod.ModuleName, StringComparison.OrdinalIgnoreCase)) {
                        ComponentMap[aspnetMod.Index] = true;
                        return;
                    }
                }
                if (obj.Attributes.TryGetValue("image", out image) && image.GetValue<string>().Length > 0) {
                    // The image path is split on backslashes and read from the end, so the drive
                    // or root prefix does not matter; Length > 3 guarantees the fourth-from-last
                    // part exists.
                    string[] parts = image.GetValue<string>().Split(new char[] { '\\' });
                    // For C:\Windows\Microsoft.NET\Framework64\v2.0.50727\webengine.dll the parts
                    // from the end are webengine.dll, v2.0.50727, Framework64 and Microsoft.NET;
                    // Substring(0, 4) keeps "v2.0", which also flags the ASP.NET 2.0 module
                    // component. A version folder shorter than four characters makes Substring
                    // throw.
                    if (parts.Length > 3 && parts[parts.Length - 1].Equals("webengine.dll", StringComparison.OrdinalIgnoreCase) && parts[parts.Length - 3].StartsWith("Framework", StringComparison.OrdinalIgnoreCase) && parts[parts.Length - 4].Equals("Microsoft.NET", StringComparison.OrdinalIgnoreCase)) {
                        // Example: Microsoft.Net\Framework\v2.0.50727\webengine.dll
                        string version = parts[parts.Length - 2].Substring(0, 4);
                        if (version.Equals("v2.0", StringComparison.OrdinalIgnoreCase)) {
                            ComponentMap[AspNet20ModuleIndex] = true;
                        }
                        DotNetFrameworkMinorVersions.Add(version);
                        return;
                    }

                    // For ...\Framework\v4.0.30319\webengine4.dll the prefix is "v4.0" and its
                    // second character, 4, is parsed as the major version; only majors of 4 or
                    // more are added, and no component flag is set on this path.
                    if (parts.Length > 3 && parts[parts.Length - 1].Equals("webengine4.dll", StringComparison.OrdinalIgnoreCase) && parts[parts.Length - 3].StartsWith("Framework", StringComparison.OrdinalIgnoreCase) && parts[parts.Length - 4].Equals("Microsoft.NET", StringComparison.OrdinalIgnoreCase)) {
                        // Example: Microsoft.Net\Framework\v4.0.10621\webengine4.dll
                        string version = parts[parts.Length - 2].Substring(0, 4);

                        // Dependencies only added for 4.0 and later.
                        if (int.Parse(version.Substring(1, 1), CultureInfo.InvariantCulture) >= 4) {
                            DotNetFrameworkMinorVersions.Add(version);
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only handlers served through IsapiModule with a non-empty scriptProcessor are checked,
        /// and the processor path is classified like a script-map entry.
        /// </summary>
        void ValidateHandlers(SyncItem obj) {
            ConfigAttribute scriptProcessor, modules;
            if (obj.Attributes.TryGetValue("scriptProcessor", out scriptProcessor) && scriptProcessor.GetValue<string>().Length > 0 &&
                obj.Attributes.TryGetValue("modules", out modules) && modules.GetValue<string>().Length > 0 &&
                modules.GetValue<string>().Equals("IsapiModule", StringComparison.OrdinalIgnoreCase)) {

                ValidateExtension(scriptProcessor.GetValue<string>());
                return;
            }
        }

        /// <summary>
        /// The ScriptMaps value text holds entries separated by NUL characters; each entry is split
        /// on PathSeparators.CommaChars and its second field is taken as the executable path, so
        /// entries with fewer than two fields, such as an empty trailing one, are skipped.
        /// </summary>
        void ValidateScriptMap(SyncAttribute e) {
            if (e.Name.Equals("ScriptMaps", StringComparison.Ordinal)) {
                string[] entries = e.SerializeValueText().Split(new char[] { '\0' });
                for (int i = 0; i < entries.Length; i++) {
                    string[] hd = entries[i].Split(PathSeparators.CommaChars);
                    if (hd.Length >= 2) {
                        string path = hd[1];
                        ValidateExtension(path);
                    }
                }
            }
        }

        /// <summary>
        /// Classifies an executable path by its ending under system32\inetsrv, ignoring case, and
        /// the first match returns. Anything else goes to IisFilterPath, and an ASP.NET path
        /// records its version prefix, also flagging the ASP.NET 2.0 ISAPI component when that
        /// prefix is v2.0.
        /// </summary>
        void ValidateExtension(string path) {
            if (path.EndsWith("system32\\inetsrv\\httpext.dll", StringComparison.OrdinalIgnoreCase)) {
                ComponentMap[WebDavIndex] = true;
                return;
            }
            if (path.EndsWith("system32\\inetsrv\\asp.dll", StringComparison.OrdinalIgnoreCase)) {
                ComponentMap[AspIndex] = true;
                return;
            }
            if (path.EndsWith("system32\\inetsrv\\ssinc.dll", StringComparison.OrdinalIgnoreCase)) {
                ComponentMap[ServerSideIncludeIndex] = true;
                return;
            }

            IisFilterPath php = new IisFilterPath(path);
            if (php.IsAspNetFilter) {
                if (php.AspNetVersion.Equals("v2.0", StringComparison.OrdinalIgnoreCase)) {
                    ComponentMap[AspNet20IsapiIndex] = true;
                }
                DotNetFrameworkMinorVersions.Add(php.AspNetVersion);
            }
        }

        /// <summary>
        /// Parses the destination AuthFlags value and, when present, the source value as unsigned
        /// integers, and flags each authentication component that is on in the destination but off
        /// in the source. With no source, every method on in the destination is flagged. A
        /// non-numeric value makes uint.Parse throw.
        /// </summary>
        void ValidateAuthFlags(SyncAttribute e, SyncItem source) {
            if (e.Name.Equals("AuthFlags", StringComparison.Ordinal)) {
                uint sourceFlags = 0u;
                if (source != null) {
                    sourceFlags = uint.Parse(new SyncAttribute(source).Value.ToString(), CultureInfo.InvariantCulture);
                }
                uint flags = uint.Parse(e.Value.ToString(), CultureInfo.InvariantCulture);

                if (AuthFlagMasks.IsBasicAuthenticationEnabled(flags) && (source == null || !AuthFlagMasks.IsBasicAuthenticationEnabled(sourceFlags))) {
                    ComponentMap[BasicAuthIndex] = true;
                }
                if (AuthFlagMasks.IsNTAuthenticationEnabled(flags) && (source == null || !AuthFlagMasks.IsNTAuthenticationEnabled(sourceFlags))) {
                    ComponentMap[WindowsAuthIndex] = true;
                }
                if (AuthFlagMasks.IsMD5AuthenticationEnabled(flags) && (source == null || !AuthFlagMasks.IsMD5AuthenticationEnabled(sourceFlags))) {
                    ComponentMap[DigestAuthIndex] = true;
                }
                if (AuthFlagMasks.IsPassportAuthenticationEnabled(flags) && (source == null || !AuthFlagMasks.IsPassportAuthenticationEnabled(sourceFlags))) {
                    ComponentMap[PassportAuthIndex] = true;
                }
            }
        }

        /// <summary>
        /// Configuration-section items flag an authentication component only when their enabled
        /// attribute parses as true; unlike ValidateAuthFlags, the source value is not compared.
        /// </summary>
        void ValidateAuthentication(SyncItem obj) {
            if (obj.Name == "windowsAuthentication" && ValidateIsEnabled(obj)) {
                ComponentMap[WindowsAuthIndex] = true;
            }

            if (obj.Name == "basicAuthentication" && ValidateIsEnabled(obj)) {
                ComponentMap[BasicAuthIndex] = true;
            }

            if (obj.Name == "digestAuthentication" && ValidateIsEnabled(obj)) {
                ComponentMap[DigestAuthIndex] = true;
            }
        }

        /// <summary>
        /// Same enabled rule for httpRedirect; a disabled or unparseable redirect flags nothing.
        /// </summary>
        void ValidateRedirect(SyncItem obj) {
            if (obj.Name == "httpRedirect" && ValidateIsEnabled(obj)) {
                ComponentMap[HttpRedirectIndex] = true;
            }
        }

        /// <summary>
        /// Records, per compression kind, whether a deployed httpCompression scheme or
        /// urlCompression section turns the setting on. Each flag is only raised, never lowered, so
        /// once one item sets it later items are not checked.
        /// </summary>
        void ValidateCompression(SyncItem obj, SyncItem src) {
            if (obj.Name == "scheme" && obj.Parent != null && obj.Parent.Name == "httpCompression") {
                if (!doStaticCompressionSet) {
                    doStaticCompressionSet = checkCompressionSetting(obj, src, "doStaticCompression");
                }

                if (!doDynamicCompressionSet) {
                    doDynamicCompressionSet = checkCompressionSetting(obj, src, "doDynamicCompression");
                }
            }

            if (obj.Name == "urlCompression") {
                if (!doUrlStaticCompressionSet) {
                    doUrlStaticCompressionSet = checkCompressionSetting(obj, src, "doStaticCompression");
                }

                if (!doUrlDynamicCompressionSet) {
                    doUrlDynamicCompressionSet = checkCompressionSetting(obj, src, "doDynamicCompression");
                }
            }
        }

        /// <summary>
        /// Returns true when the item's attribute parses as true and either there is no source or
        /// the source attribute is present and parses as false. Examples: item "true" with no
        /// source gives true; item "true" with source "false" gives true; item "true" with source
        /// "true" or missing gives false; item "false" gives false.
        /// </summary>
        static bool checkCompressionSetting(SyncItem obj, SyncItem src, string settingName) {
            bool isSettingSet = false;

            ConfigAttribute prop;
            bool testVal;
            if (obj.Attributes.TryGetValue(settingName, out prop) && bool.TryParse(prop.GetValue<string>(), out testVal) && testVal) {
                if (src != null) {
                    isSettingSet = false;

                    ConfigAttribute propSrc;
                    bool testValSrc;
                    if (src.Attributes.TryGetValue(settingName, out propSrc) && bool.TryParse(propSrc.GetValue<string>(), out testValSrc) && (testValSrc == false)) {
                        isSettingSet = true;

                    }
                }
                else {
                    isSettingSet = true;
                }
            }

            return isSettingSet;
        }

        /// <summary>
        /// Any filter under isapiFilters flags the ISAPI filter component, whichever filter it is.
        /// </summary>
        void ValidateIsapiFilters(SyncItem obj) {
            if (obj.Name == "filter" && obj.Parent != null && obj.Parent.Name == "isapiFilters") {
                ComponentMap[IsapiFilterIndex] = true;
            }
        }

        /// <summary>
        /// Flags the given component when the metabase property name matches exactly and
        /// case-sensitively; the value is not read.
        /// </summary>
        private void ValidateIisModule(SyncAttribute e, string moduleType, int index) {
            if (e.Name.Equals(moduleType, StringComparison.Ordinal)) {
                ComponentMap[index] = true;
            }
        }

        /// <summary>
        /// The FilterLoadOrder value is a comma-separated list; at least one non-blank name flags
        /// the ISAPI filter component, while an empty or all-blank list flags nothing.
        /// </summary>
        private void ValidateFilterLoadOrder(SyncAttribute e) {
            if (e.Name.Equals("FilterLoadOrder", StringComparison.Ordinal)) {
                string[] isapiPaths = e.Value.ToString().Split(new char[] { ',' });
                for (int i = 0; i < isapiPaths.Length; i++) {
                    if (!string.IsNullOrEmpty(isapiPaths[i].Trim())) {
                        ComponentMap[IsapiFilterIndex] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when an enabled attribute exists, is non-empty and parses as true;
        /// missing, empty, unparseable or false all give false.
        /// </summary>
        private static bool ValidateIsEnabled(SyncItem obj) {
            ConfigAttribute propEnabled; 
            bool enabled = false;
            bool convertEnabledResult;
            if (obj.Attributes.TryGetValue("enabled", out propEnabled) && propEnabled.GetValue<string>().Length > 0) {
                convertEnabledResult = bool.TryParse(propEnabled.GetValue<string>(), out enabled);
            } else {
                convertEnabledResult = false;
            }

            if (convertEnabledResult && enabled) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the metabase compression values onto the same four flags the configuration items
        /// use, ignoring a zero value. The Parameters prefix is tested first because those paths
        /// also start with the plain Compression prefix; Parameters paths set the URL-level flag,
        /// other paths under Compression set the scheme-level flag, and paths outside both set
        /// nothing.
        /// </summary>
        private void ValidateCompressionMetabase(SyncAttribute e, string path) {
            if (e.Name.Equals("HcDoDynamicCompression", StringComparison.Ordinal)) {
                if (uint.Parse(e.Value.ToString(), CultureInfo.InvariantCulture) == 0u) {
                    return;
                }
                if (path.StartsWith("/LM/W3SVC/Filters/Compression/Parameters/", StringComparison.OrdinalIgnoreCase)) {
                    doUrlDynamicCompressionSet = true;
                } else if (path.StartsWith("/LM/W3SVC/Filters/Compression/", StringComparison.OrdinalIgnoreCase)) {
                    doDynamicCompressionSet = true;
                }
                return;
            }

            if (e.Name.Equals("HcDoStaticCompression", StringComparison.Ordinal) && uint.Parse(e.Value.ToString(), CultureInfo.InvariantCulture) != 0u) {
                if (path.StartsWith("/LM/W3SVC/Filters/Compression/Parameters/", StringComparison.OrdinalIgnoreCase)) {
                    doUrlStaticCompressionSet = true;
                } else if (path.StartsWith("/LM/W3SVC/Filters/Compression/", StringComparison.OrdinalIgnoreCase)) {
                    doStaticCompressionSet = true;
                }
            }
        }

        /// <summary>
        /// A non-zero FrontPageWeb value flags FrontPage, which PostSync reports as unsupported by
        /// the tool unless the registry marks it as Windows-installable.
        /// </summary>
        private void ValidateFrontPageS(SyncAttribute e) {
            if (e.Name.Equals("FrontPageWeb", StringComparison.Ordinal) && uint.Parse(e.Value.ToString(), CultureInfo.InvariantCulture) != 0u) {
                ComponentMap[FrontPageIndex] = true;
            }
        }
        #endregion
    }
}
