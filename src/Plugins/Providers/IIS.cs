namespace Plugins.Providers {
    internal static partial class ProviderCatalog {
        /// <summary>
        /// This list must be created before RegisterTypes runs, because RegisterTypes adds to it
        /// without a null check. The same applies to the four type lists below.
        /// </summary>
        private static System.Collections.Generic.List<yb.ProviderBase> providers;
        private static System.Collections.Generic.List<System.Type> bindingTypes;
        private static System.Collections.Generic.List<System.Type> serviceTypes;
        private static System.Collections.Generic.List<System.Type> componentTypes;
        private static System.Collections.Generic.List<System.Type> settingTypes;
        private static System.Collections.Generic.List<System.Exception> loadErrors;
        public static System.Collections.Generic.IEnumerable<yb.ProviderBase> Providers {
            get {
                return providers;
            }
        }
        public static System.Collections.Generic.IEnumerable<System.Type> BindingTypes {
            get {
                return bindingTypes;
            }
        }
        public static System.Collections.Generic.IEnumerable<System.Type> ServiceTypes {
            get {
                return serviceTypes;
            }
        }
        public static System.Collections.Generic.IEnumerable<System.Type> ComponentTypes {
            get {
                return componentTypes;
            }
        }
        public static System.Collections.Generic.IEnumerable<System.Type> SettingTypes {
            get {
                return settingTypes;
            }
        }
        /// <summary>
        /// The list is created on first read, so callers always get a non-null list they can add
        /// to.
        /// </summary>
        public static System.Collections.Generic.List<System.Exception> LoadErrors {
            get {
                if ((object)loadErrors == null) {
                    loadErrors = new System.Collections.Generic.List<System.Exception>();
                }
                return loadErrors;
            }
        }
        /// <summary>
        /// Passes true to CollectProviderNames.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetProviderNames() {
            return CollectProviderNames(true);
        }
        /// <summary>
        /// Returns null when the loader throws a DeploymentException, after logging it. Any other
        /// exception reaches the caller. An assembly loaded from outside the global assembly cache
        /// is still returned; it only produces a warning.
        /// </summary>
        private static System.Reflection.Assembly LoadProviderAssemblyFile(string assemblyPath) {
            System.Reflection.Assembly assembly;
            try {
                assembly = AssemblyLoading2.AssemblyLoader.LoadAssemblyFile(assemblyPath);
            } catch (Microsoft.Web.Deployment.DeploymentException exception) {
                App.TraceHelpers.TraceHelper.LogError(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.DeploymentAgentException, new object[]{exception}));
                return null;
            }
            if (!assembly.GlobalAssemblyCache) {
                App.TraceHelpers.TraceHelper.LogWarning(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.GacAssemblyProviderNoGacDir, new object[]{assemblyPath}));
            }
            return assembly;
        }
        /// <summary>
        /// Same contract as LoadProviderAssemblyFile, but resolves by assembly name instead of file
        /// path.
        /// </summary>
        private static System.Reflection.Assembly LoadProviderAssembly(string assemblyName) {
            System.Reflection.Assembly assembly;
            try {
                assembly = AssemblyLoading2.AssemblyLoader.LoadAssembly(assemblyName);
            } catch (Microsoft.Web.Deployment.DeploymentException exception) {
                App.TraceHelpers.TraceHelper.LogError(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.DeploymentAgentException, new object[]{exception}));
                return null;
            }
            if (!assembly.GlobalAssemblyCache) {
                App.TraceHelpers.TraceHelper.LogWarning(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.GacAssemblyProviderNoGacDir, new object[]{assemblyName}));
            }
            return assembly;
        }
        /// <summary>
        /// The checks below are independent, not else-if. A type carrying several marker attributes
        /// is added to every matching list, and a ProviderAttribute type is also instantiated right
        /// away through ProviderBase.Create. The warning is logged only when no type in the whole
        /// sequence matched any attribute.
        /// </summary>
        private static void RegisterTypes(System.Collections.Generic.IEnumerable<System.Type> types, string assemblyName) {
            bool found = false;
            System.Collections.Generic.IEnumerator<System.Type> enumerator = types.GetEnumerator();
            try {
                while (((System.Collections.IEnumerator)(enumerator)).MoveNext()) {
                    System.Type type = enumerator.Current;
                    if (ob.InstanceFactory.HasAttribute<mr.ProviderAttribute>(type)) {
                        yb.ProviderBase provider = yb.ProviderBase.Create(type);
                        providers.Add(provider);
                        found = true;
                    }
                    if (ob.InstanceFactory.HasAttribute<App.Markers.DeploymentMarkerAttribute>(type)) {
                        bindingTypes.Add(type);
                        found = true;
                    }
                    if (ob.InstanceFactory.HasAttribute<TargetAttributes.EnumTargetAttribute>(type)) {
                        componentTypes.Add(type);
                        found = true;
                    }
                    if (ob.InstanceFactory.HasAttribute<Markers.ObsoleteMarkerAttribute>(type)) {
                        settingTypes.Add(type);
                        found = true;
                    }
                    if (ob.InstanceFactory.HasAttribute<zz.OperationAttribute>(type)) {
                        serviceTypes.Add(type);
                        found = true;
                    }
                }
            }
            finally {
                if ((object)enumerator != null) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            if (!found) {
                App.TraceHelpers.TraceHelper.LogWarning(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.CouldNotFindWebDeployTypes, new object[]{assemblyName}));
            }
        }
        /// <summary>
        /// Sort order: the same reference (including two nulls) is equal, null sorts before any
        /// value, and titles compare ordinally with case ignored. For example, "web" and "Web"
        /// compare equal.
        /// </summary>
        private static int CompareByTitle(Packages.IPackageInfo left, Packages.IPackageInfo right) {
            if ((object)left == (object)right) {
                return 0;
            }
            if (left == null) {
                return -1;
            }
            if (right == null) {
                return 1;
            }
            return string.Compare(left.Title, right.Title, System.StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Same ordering as CompareByTitle, but keyed on Type.FullName.
        /// </summary>
        private static int CompareByFullName(System.Type left, System.Type right) {
            if (left == right) {
                return 0;
            }
            if (left == (System.Type)null) {
                return -1;
            }
            if (right == (System.Type)null) {
                return 1;
            }
            return string.Compare(left.FullName, right.FullName, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
namespace Deployment.Settings {
    /// <summary>
    /// Serialization writes the provider name, the path, and only the components whose Value is
    /// non-null. The values are written as parallel name and value string arrays.
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerDisplayAttribute("Name = {Factory.Name}, Path = {Path}")]
    public class ProviderSettings : System.Runtime.Serialization.ISerializable, ty.IChangeTracked {
        private SettingsCollections.SettingsCollection settings;
        private bool isChanged;
        private System.Collections.Generic.List<string> pathHistory = new System.Collections.Generic.List<string>();
        private string path = string.Empty;
        /// <summary>
        /// The enum member name becomes the provider name.
        /// </summary>
        public ProviderSettings(Limits.TimeoutLimit kind) : 
                this(kind.ToString()) {
        }
        public ProviderSettings(string providerName) {
            settings = new SettingsCollections.SettingsCollection(providerName);
        }
        /// <summary>
        /// A null sequence leaves every component at its default. Settings whose Value is null are
        /// skipped, so they never overwrite a default with null.
        /// </summary>
        internal ProviderSettings(string providerName, System.Collections.Generic.IEnumerable<mf.ComponentSetting> componentSettings) : 
                this(providerName) {
            if ((object)componentSettings != null) {
                System.Collections.Generic.IEnumerator<mf.ComponentSetting> enumerator = componentSettings.GetEnumerator();
                try {
                    while (((System.Collections.IEnumerator)(enumerator)).MoveNext()) {
                        mf.ComponentSetting setting = enumerator.Current;
                        if ((setting.Value != null)) {
                            Components[setting.Name].Value = setting.Value;
                        }
                    }
                }
                finally {
                    if ((object)enumerator != null) {
                        ((System.IDisposable)(enumerator)).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// The settings collection reference is shared, not copied, so component changes made
        /// through either instance show up in both. Path history and the change flag start fresh in
        /// the copy.
        /// </summary>
        internal ProviderSettings(ProviderSettings other) {
            path = other.path;
            settings = other.settings;
        }
        private static string GetProviderName(System.Runtime.Serialization.SerializationInfo info) {
            if ((object)info == null) {
                throw new System.ArgumentNullException("info");
            }
            return info.GetString("providerName");
        }
        /// <summary>
        /// The names and values arrays are read as parallel arrays. Values must be at least as long
        /// as names, or indexing throws. Deserialized values come back as strings, because
        /// GetObjectData stored them with ToString.
        /// </summary>
        protected ProviderSettings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                this(GetProviderName(info)) {
            path = info.GetString("path");
            string[] names = ((string[])(info.GetValue("names", typeof(string[]))));
            string[] values = ((string[])(info.GetValue("values", typeof(string[]))));
            int index = 0;
            for (; (index < names.Length); index = (index + 1)) {
                Components[names[index]].Value = values[index];
            }
        }
        [System.Security.SecurityCriticalAttribute()]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            if ((object)info == null) {
                throw new System.ArgumentNullException("info");
            }
            // Setting AssemblyName makes deserialization resolve this type against that fixed
            // assembly identity rather than the assembly currently running this code.
            info.AssemblyName = "Microsoft.web.deployment, Version=7.1.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
            info.AddValue("providerName", ProviderKind.Name);
            System.Collections.Generic.List<string> names;
            System.Collections.Generic.List<string> values;
            // For the manifest provider, the "path" entry receives the XML subtree read from that
            // path, not the path string. Deserialization then assigns this XML text back into
            // path.
            if ((ProviderKind.Name == "manifest")) {
                System.Xml.XPath.XPathNavigator navigator = ks.XmlConfigProvider.CreateNavigator(path);
                System.IO.StringWriter stringWriter = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
                try {
                    System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(stringWriter);
                    navigator.WriteSubtree(xmlWriter);
                    xmlWriter.Flush();
                    info.AddValue("path", stringWriter.ToString());
                }
                finally {
                    if ((object)stringWriter != null) {
                        ((System.IDisposable)(stringWriter)).Dispose();
                    }
                }
            }
            else {
                info.AddValue("path", path);
            }
            names = new System.Collections.Generic.List<string>();
            values = new System.Collections.Generic.List<string>();
            System.Collections.Generic.IEnumerator<mf.ComponentSetting> enumerator = Components.GetEnumerator();
            try {
                while (((System.Collections.IEnumerator)(enumerator)).MoveNext()) {
                    mf.ComponentSetting setting = enumerator.Current;
                    // Components with a null Value are left out entirely, so after a round trip
                    // they keep their defaults.
                    if ((setting.Value != null)) {
                        names.Add(setting.Name);
                        values.Add(setting.Value.ToString());
                    }
                }
            }
            finally {
                if ((object)enumerator != null) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            info.AddValue("names", names.ToArray());
            info.AddValue("values", values.ToArray());
        }
        public System.Collections.Generic.IEnumerable<string> PathHistory {
            get {
                return pathHistory;
            }
        }
        public string Path {
            get {
                return path;
            }
            // Null is rejected, but an empty string is accepted. The previous path is pushed to
            // history only when the new value is non-empty. The first such assignment therefore
            // records the initial empty string. Any assignment marks the settings as changed, even
            // if the value is the same.
            set {
                if ((value == null)) {
                    throw new Microsoft.Web.Deployment.DeploymentException(new System.ArgumentNullException("value"), Deployment.Resources.StringResources.PathNotValidForProvider, new object[] {
                                value,
                                ProviderKind.Name});
                }
                if ((string.IsNullOrEmpty(value) == false)) {
                    this.pathHistory.Add(path);
                }
                path = value;
                isChanged = true;
            }
        }
        public yb.ProviderBase ProviderKind {
            get {
                return settings.Provider;
            }
        }
        public SettingsCollections.SettingsCollection Components {
            get {
                return settings;
            }
        }
        /// <summary>
        /// Change tracking is the same state as IsEnabled. Reading it reports true if either the
        /// path flag or the component collection has changes.
        /// </summary>
        bool ty.IChangeTracked.IsChanged {
            get {
                return IsEnabled;
            }
            set {
                IsEnabled = value;
            }
        }
        public bool IsEnabled {
            get {
                if (isChanged) {
                    return true;
                }
                return settings.HasChanges;
            }
            // Setting true raises only the local flag. Setting false clears both the local flag
            // and the collection's HasChanges, so IsEnabled reads false afterwards.
            internal set {
                if (value) {
                    isChanged = true;
                }
                else {
                    isChanged = false;
                    settings.HasChanges = false;
                }
            }
        }
    }
}
namespace Deployment.Sql {
    /// <summary>
    /// One batch of a script, together with the first and last source line it came from. The line
    /// numbers are used only in trace and error messages.
    /// </summary>
    internal class SqlStatement {
        private string sql;
        private int firstLine;
        private int lastLine;
        internal SqlStatement(string sql, int firstLine, int lastLine) {
            this.sql = sql;
            this.firstLine = firstLine;
            this.lastLine = lastLine;
        }
        internal void Execute(System.Data.Common.DbConnection connection, System.Data.Common.DbTransaction transaction, Deployment.Session.DeploymentContext context, int commandTimeout) {
            // A batch that is null, empty or whitespace only is traced at Verbose level and
            // skipped. No command is created for it, so no round trip is made to the server.
            if (string.IsNullOrEmpty(sql) || string.IsNullOrEmpty(sql.Trim())) {
                global::Tracing.TraceMessage skipMessage = new global::Tracing.TraceMessage(System.Diagnostics.TraceLevel.Verbose, Deployment.Resources.StringResources.TraceSkippingEmptySql, new object[] {
                            firstLine,
                            lastLine});
                context.Trace(skipMessage);
                return;
            }
            try {
                System.Data.Common.DbCommand command = connection.CreateCommand();
                try {
                    // The timeout and transaction must be set before execution so the batch runs
                    // inside the caller's transaction with the caller's limit.
                    command.CommandTimeout = commandTimeout;
                    command.Transaction = transaction;
                    command.CommandText = sql;
                    global::Tracing.TraceMessage runMessage = new global::Tracing.TraceMessage(System.Diagnostics.TraceLevel.Verbose, Deployment.Resources.StringResources.TraceRunningSqlCommand, new object[] {
                                firstLine,
                                lastLine});
                    context.Trace(runMessage);
                    command.ExecuteNonQuery();
                }
                finally {
                    if ((object)command != null) {
                        ((System.IDisposable)(command)).Dispose();
                    }
                }
            }
            catch (System.Data.Common.DbException exception) {
                string message = an.StringFormatter.Format(Deployment.Resources.StringResources.ErrorExecutingSqlScript, new object[] {
                            firstLine,
                            lastLine,
                            Abbreviate(sql)});
                message = (message + (" " + (exception.Message + " https://go.microsoft.com/fwlink/?LinkId=178587")));
                throw new zg.DeployException(exception, Keys.KeyCode.SqlScriptFailed, message, message);
            }
        }
        /// <summary>
        /// Text shorter than 50 characters is returned trimmed on both sides. Longer text is cut to
        /// its first 50 characters, trimmed at the start only, and then cut before the first
        /// newline. For example, "  SELECT 1" followed by a newline and 50 more characters yields
        /// "SELECT 1". TrimStart with an empty array trims whitespace, so a newline can never sit
        /// at index 0 when the cut is checked.
        /// </summary>
        public static string Abbreviate(string text) {
            if (string.IsNullOrEmpty(text)) {
                return string.Empty;
            }
            if ((text.Length < 50)) {
                return text.Trim();
            }
            text = text.Substring(0, 50).TrimStart(new char[0]);
            int newLineIndex = text.IndexOf(System.Environment.NewLine, 0, System.StringComparison.OrdinalIgnoreCase);
            if ((newLineIndex > 0)) {
                text = text.Substring(0, newLineIndex);
            }
            return text;
        }
    }
}
namespace Deployment.AppPools {
    /// <summary>
    /// Application pool provider for the .NET Framework version setting.
    /// </summary>
    internal class AppPoolNetFxProvider : lb.ProviderBase {
        internal const string ProviderId = "appPoolNetFx";
        private System.Collections.Generic.Dictionary<string, string> knownValues;
        internal AppPoolNetFxProvider(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context) : 
                base(info, context) {
        }
        public override string ProviderName {
            get {
                return "appPoolNetFx";
            }
        }
        protected override string DefaultFrameworkVersion {
            get {
                // The configured NetFxVersion setting wins; "v2.0" is used only when it is absent.
                return mnv.ProviderConfig.GetSettingValue<string>("NetFxVersion", "v2.0");
            }
        }
        protected override string RuntimeVersionKey {
            get {
                return "managedRuntimeVersion";
            }
        }
        /// <summary>
        /// Built once per instance and then cached. Each known version name maps to itself under a
        /// case-insensitive comparer, so a lookup with any casing returns the canonical spelling.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, string> KnownValues {
            get {
                if ((this.knownValues == null)) {
                    this.knownValues = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
                    System.Collections.Generic.IEnumerator<VersionInfo.FrameworkVersion> enumerator = VersionInfo.FrameworkVersion.GetKnownVersions().GetEnumerator();
                    try {
                        while (((System.Collections.IEnumerator)(enumerator)).MoveNext()) {
                            VersionInfo.FrameworkVersion version = enumerator.Current;
                            knownValues[version.VersionName] = version.VersionName;
                        }
                    }
                    finally {
                        if ((object)enumerator != null) {
                            ((System.IDisposable)(enumerator)).Dispose();
                        }
                    }
                }
                return knownValues;
            }
        }
    }
}
namespace Deployment.Iis {
    internal static class IisComponentRegistry {
        internal static Microsoft.Web.Deployment.DependencyComponent.ComponentInfo[] ComponentInfos {
            get {
                return componentInfos;
            }
        }
        internal static Microsoft.Web.Deployment.DependencyComponent.ComponentMap[] ComponentMaps {
            get {
                return componentMaps;
            }
        }
        /// <summary>
        /// The order of this array is relied on: the index numbers in CreateComponentMaps point
        /// into it. For example, index 14 is HttpCompressionDynamic and index 27 is
        /// NetFxExtensibility. Inserting or reordering entries shifts every later index.
        /// </summary>
        private static Microsoft.Web.Deployment.DependencyComponent.ComponentInfo[] CreateComponentInfos() {
            return new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo[] {
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("AnonymousAuthentication", ""),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("BasicAuthentication", "BasicAuthentication"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("WindowsAuthentication", "WindowsAuthentication"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("DigestAuthentication", "DigestAuthentication"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("PassportAuthentication", ""),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("ASPNET", "ASPNET"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("Authorization", "Authorization"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("ASP", "ASP"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("CGI", "CGI"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("ClientCertificateMappingAuthentication", "ClientCertificateMappingAuthentication"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("CustomLogging", "CustomLogging"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("DefaultDocument", "DefaultDocument"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("DirectoryBrowse", "DirectoryBrowse"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("FTPServer", "FTPServer"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("HttpCompressionDynamic", "HttpCompressionDynamic"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("HttpCompressionStatic", "HttpCompressionStatic"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("IPSecurity", "IPSecurity"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("IISCertificateMappingAuthentication", "IISCertificateMappingAuthentication"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("HttpTracing", "HttpTracing"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("HttpRedirect", "HttpRedirect"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("HttpLogging", "HttpLogging"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("HttpErrors", "HttpErrors"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("ISAPIExtensions", "ISAPIExtensions"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("ISAPIFilter", "ISAPIFilter"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("LoggingLibraries", "LoggingLibraries"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("Metabase", "Metabase"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("NetFxEnvironment", "NetFxEnvironment"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("NetFxExtensibility", "NetFxExtensibility"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("ODBCLogging", "ODBCLogging"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("ProcessModel", "ProcessModel"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("RequestFiltering", "RequestFiltering"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("RequestMonitor", "RequestMonitor"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("ServerSideInclude", "ServerSideInclude"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("StaticContent", "StaticContent"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("W3SVC", "W3SVC"),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("FrontPageServerExtensions", ""),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("WebDav", ""),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentInfo("CertProvider", "CertProvider")};
        }
        /// <summary>
        /// Maps a server module name to a component name and that component's index in
        /// CreateComponentInfos. Several modules may share one component: both tracing modules map
        /// to HttpTracing at 18, and both CGI modules map to CGI at 8. The name and the index must
        /// stay in agreement.
        /// </summary>
        private static Microsoft.Web.Deployment.DependencyComponent.ComponentMap[] CreateComponentMaps() {
            return new Microsoft.Web.Deployment.DependencyComponent.ComponentMap[] {
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("DynamicCompressionModule", "HttpCompressionDynamic", 14),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("StaticCompressionModule", "HttpCompressionStatic", 15),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("DefaultDocumentModule", "DefaultDocument", 11),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("DirectoryListingModule", "DirectoryBrowse", 12),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("HttpRedirectionModule", "HttpRedirect", 19),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("ServerSideIncludeModule", "ServerSideInclude", 32),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("StaticFileModule", "StaticContent", 33),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("AnonymousAuthenticationModule", "AnonymousAuthentication", 0),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("CertificateMappingAuthenticationModule", "ClientCertificateMappingAuthentication", 9),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("UrlAuthorizationModule", "Authorization", 6),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("BasicAuthenticationModule", "BasicAuthentication", 1),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("DigestAuthenticationModule", "DigestAuthentication", 3),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("WindowsAuthenticationModule", "WindowsAuthentication", 2),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("IISCertificateMappingAuthenticationModule", "IISCertificateMappingAuthentication", 17),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("IpRestrictionModule", "IPSecurity", 16),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("RequestFilteringModule", "RequestFiltering", 30),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("CustomLoggingModule", "CustomLogging", 10),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("CustomErrorModule", "HttpErrors", 21),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("HttpLoggingModule", "HttpLogging", 20),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("TracingModule", "HttpTracing", 18),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("FailedRequestsTracingModule", "HttpTracing", 18),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("RequestMonitorModule", "RequestMonitor", 31),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("IsapiModule", "ISAPIExtensions", 22),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("IsapiFilterModule", "ISAPIFilter", 23),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("CgiModule", "CGI", 8),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("FastCgiModule", "CGI", 8),
                        new Microsoft.Web.Deployment.DependencyComponent.ComponentMap("ConfigurationValidationModule", "NetFxExtensibility", 27)};
        }
        /// <summary>
        /// Static field initializers run in textual order when the type is first used. Both arrays
        /// are built once and shared; callers receive the same array instances.
        /// </summary>
        private static Microsoft.Web.Deployment.DependencyComponent.ComponentInfo[] componentInfos = CreateComponentInfos();
        private static Microsoft.Web.Deployment.DependencyComponent.ComponentMap[] componentMaps = CreateComponentMaps();
    }
}
namespace Deployment.Smo {
    internal partial class SmoObjectWrapper {
        private System.Collections.Generic.Dictionary<string, object> rules;
        private System.Collections.Generic.Dictionary<string, object> storedProcedures;
        private System.Collections.Generic.Dictionary<string, object> synonyms;
        private System.Collections.Generic.Dictionary<string, object> tables;
        private System.Collections.Generic.Dictionary<string, object> userDefinedAggregates;
        private System.Collections.Generic.Dictionary<string, object> userDefinedTypes;
        private System.Collections.Generic.Dictionary<string, object> userDefinedDataTypes;
        private System.Collections.Generic.Dictionary<string, object> userDefinedFunctions;
        private System.Collections.Generic.Dictionary<string, object> xmlSchemaCollections;
        private System.Collections.Generic.Dictionary<string, object> views;
        private System.Collections.Generic.Dictionary<string, object> roles;
        private System.Collections.Generic.Dictionary<string, object> triggers;
        private System.Collections.Generic.Dictionary<string, object> schemas;
        private System.Collections.Generic.Dictionary<string, object> users;
        private object smoObject;
        private string objectName;
        /// <summary>
        /// Wraps a late-bound management object. All access goes through reflection helpers, so no
        /// compile-time reference to the management assemblies is needed here.
        /// </summary>
        internal SmoObjectWrapper(string objectName, object smoObject) {
            this.objectName = objectName;
            this.smoObject = smoObject;
        }
        /// <summary>
        /// Each collection is fetched on first access and then cached for the wrapper's lifetime.
        /// Objects created or dropped in the database afterwards are not reflected until a new
        /// wrapper is made.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, object> Rules {
            get {
                if ((rules == null)) {
                    rules = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Rules", smoObject);
                }
                return rules;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> StoredProcedures {
            get {
                if ((storedProcedures == null)) {
                    storedProcedures = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "StoredProcedures", smoObject);
                }
                return storedProcedures;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Synonyms {
            get {
                if ((synonyms == null)) {
                    synonyms = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Synonyms", smoObject);
                }
                return synonyms;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Tables {
            get {
                if ((tables == null)) {
                    tables = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Tables", smoObject);
                }
                return tables;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> UserDefinedAggregates {
            get {
                if ((userDefinedAggregates == null)) {
                    userDefinedAggregates = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "UserDefinedAggregates", smoObject);
                }
                return userDefinedAggregates;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> UserDefinedTypes {
            get {
                if ((userDefinedTypes == null)) {
                    userDefinedTypes = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "UserDefinedTypes", smoObject);
                }
                return userDefinedTypes;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> UserDefinedFunctions {
            get {
                if ((userDefinedFunctions == null)) {
                    userDefinedFunctions = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "UserDefinedFunctions", smoObject);
                }
                return userDefinedFunctions;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> UserDefinedDataTypes {
            get {
                if ((userDefinedDataTypes == null)) {
                    userDefinedDataTypes = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "UserDefinedDataTypes", smoObject);
                }
                return userDefinedDataTypes;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> XmlSchemaCollections {
            get {
                if ((xmlSchemaCollections == null)) {
                    xmlSchemaCollections = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "XmlSchemaCollections", smoObject);
                }
                return xmlSchemaCollections;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Views {
            get {
                if ((views == null)) {
                    views = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Views", smoObject);
                }
                return views;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Roles {
            get {
                if ((roles == null)) {
                    roles = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Roles", smoObject);
                }
                return roles;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Schemas {
            get {
                if ((schemas == null)) {
                    schemas = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Schemas", smoObject);
                }
                return schemas;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Triggers {
            get {
                if ((triggers == null)) {
                    triggers = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Triggers", smoObject);
                }
                return triggers;
            }
        }
        internal System.Collections.Generic.Dictionary<string, object> Users {
            get {
                if ((users == null)) {
                    users = yx.EnvironmentInfo.GetCollection(yx.EnvironmentInfo.DatabaseType, "Users", smoObject);
                }
                return users;
            }
        }
        /// <summary>
        /// A null or non-StringCollection result from Script is turned into a scripting failure
        /// that names the object.
        /// </summary>
        private System.Collections.Specialized.StringCollection ScriptObject(object target, object options, string name) {
            System.Collections.Specialized.StringCollection script = (yx.EnvironmentInfo.InvokeMethod(target, "Script", new object[] {
                        options}) as System.Collections.Specialized.StringCollection);
            if ((script == null)) {
                throw new Deployment2.DeploymentErrorException(Keys.KeyCode.SmoScriptFailed, Deployment.Resources.StringResources.FailedToGenerateScriptUsingSMO, new object[] {
                            name});
            }
            return script;
        }
        /// <summary>
        /// Same contract as ScriptObject, but invokes EnumScript and expects a string sequence.
        /// </summary>
        private System.Collections.Generic.IEnumerable<string> EnumScriptObject(object target, object options, string name) {
            System.Collections.Generic.IEnumerable<string> script = (yx.EnvironmentInfo.InvokeMethod(target, "EnumScript", new object[] {
                        options}) as System.Collections.Generic.IEnumerable<string>);
            if ((script == null)) {
                throw new Deployment2.DeploymentErrorException(Keys.KeyCode.SmoScriptFailed, Deployment.Resources.StringResources.FailedToGenerateScriptUsingSMO, new object[] {
                            name});
            }
            return script;
        }
        /// <summary>
        /// For each name, a table match is scripted with EnumScript, and every object from
        /// FindObjects is scripted with Script. A name can match both, and then both scripts are
        /// emitted. When preOptions is given, its script for an object is always emitted before the
        /// main script for that object. A name that matches nothing throws, and the script built so
        /// far is discarded.
        /// </summary>
        internal vj.ScriptBuilder BuildScript(System.Collections.Generic.IEnumerable<string> names, Scripting.ScriptingOptionsWrapper options, Scripting.ScriptingOptionsWrapper preOptions) {
            vj.ScriptBuilder script = new vj.ScriptBuilder();
            System.Collections.Generic.IEnumerator<string> nameEnumerator = names.GetEnumerator();
            try {
                while (((System.Collections.IEnumerator)(nameEnumerator)).MoveNext()) {
                    string name = nameEnumerator.Current;
                    bool found = false;
                    object table;
                    if (Tables.TryGetValue(name, out table)) {
                        found = true;
                        if ((preOptions != null)) {
                            script.Add(EnumScriptObject(table, preOptions.ScriptingOptionsObject, name));
                        }
                        script.Add(EnumScriptObject(table, options.ScriptingOptionsObject, name));
                    }
                    System.Collections.Generic.IEnumerator<object> objectEnumerator = FindObjects(name).GetEnumerator();
                    try {
                        while (((System.Collections.IEnumerator)(objectEnumerator)).MoveNext()) {
                            object item = objectEnumerator.Current;
                            found = true;
                            if ((preOptions != null)) {
                                script.AddLines(ScriptObject(item, preOptions.ScriptingOptionsObject, name));
                            }
                            script.AddLines(ScriptObject(item, options.ScriptingOptionsObject, name));
                        }
                    }
                    finally {
                        if ((object)objectEnumerator != null) {
                            ((System.IDisposable)(objectEnumerator)).Dispose();
                        }
                    }
                    if ((found == false)) {
                        throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.SqlObjectNotFoundInDatabase, new object[] {
                                    name,
                                    ObjectName});
                    }
                }
            }
            finally {
                if ((object)nameEnumerator != null) {
                    ((System.IDisposable)(nameEnumerator)).Dispose();
                }
            }
            return script;
        }
        /// <summary>
        /// The object is passed by reference, so the helper may replace the stored object.
        /// </summary>
        internal void SetSingleUserAccess() {
            object userAccess = yx.EnvironmentInfo.GetEnumValue(yx.EnvironmentInfo.SmoAssembly, "Microsoft.SqlServer.Management.Smo.DatabaseUserAccess", "Single");
            yx.EnvironmentInfo.SetProperty(yx.EnvironmentInfo.DatabaseType, "UserAccess", ref smoObject, userAccess);
        }
        /// <summary>
        /// The termination clause rolls back other sessions' open transactions immediately instead
        /// of waiting for them. Its enum is loaded from a different assembly than the user access
        /// enum.
        /// </summary>
        internal void AlterWithRollback() {
            object terminationClause = yx.EnvironmentInfo.GetEnumValue(yx.EnvironmentInfo.SmoEnumAssembly, "Microsoft.SqlServer.Management.Smo.TerminationClause", "RollbackTransactionsImmediately");
            yx.EnvironmentInfo.InvokeMethod(smoObject, "Alter", new object[] {
                        terminationClause});
        }
        internal void Drop() {
            yx.EnvironmentInfo.InvokeMethod(smoObject, "Drop", null);
        }
        /// <summary>
        /// Scripts the wrapped object itself. It fails the same way as ScriptObject when no
        /// StringCollection comes back.
        /// </summary>
        internal System.Collections.Specialized.StringCollection ScriptCurrent(Scripting.ScriptingOptionsWrapper options) {
            System.Collections.Specialized.StringCollection script = (yx.EnvironmentInfo.InvokeMethod(smoObject, "Script", new object[] {
                        options.ScriptingOptionsObject}) as System.Collections.Specialized.StringCollection);
            if ((script == null)) {
                throw new Deployment2.DeploymentErrorException(Keys.KeyCode.SmoScriptFailed, Deployment.Resources.StringResources.FailedToGenerateScriptUsingSMO, new object[] {
                            ObjectName});
            }
            return script;
        }
        internal object SmoObject {
            get {
                return smoObject;
            }
        }
        internal string ObjectName {
            get {
                return objectName;
            }
        }
    }
}
namespace Deployment.Tracing {
    internal static class TraceListenerSetup {
        public static void AddTextFileListener(string fileName) {
            AddTextListener(fileName, false);
        }
        public static void AddFilteredTextFileListener(string fileName) {
            AddTextListener(fileName, true);
        }
        /// <summary>
        /// Adds at most one event log listener. The existing listeners are matched by full type
        /// name, ignoring case, rather than by type identity. A listener of that type loaded from
        /// another copy of the assembly therefore still counts and prevents a second one.
        /// </summary>
        public static void AddEventLogListener() {
            Microsoft.Web.Deployment.TraceListenerHelper.CustomEventLogTraceListener listener;
            System.Collections.IEnumerator enumerator = System.Diagnostics.Trace.Listeners.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    if (string.Equals(((System.Diagnostics.TraceListener)(enumerator.Current)).GetType().FullName, typeof(Microsoft.Web.Deployment.TraceListenerHelper.CustomEventLogTraceListener).FullName, System.StringComparison.OrdinalIgnoreCase)) {
                        return;
                    }
                }
            }
            finally {
                System.IDisposable disposable = (enumerator as System.IDisposable);
                if ((disposable != null)) {
                    disposable.Dispose();
                }
            }
            listener = new Microsoft.Web.Deployment.TraceListenerHelper.CustomEventLogTraceListener();
            listener.TraceOutputOptions = System.Diagnostics.TraceOptions.DateTime | System.Diagnostics.TraceOptions.Timestamp | System.Diagnostics.TraceOptions.ProcessId | System.Diagnostics.TraceOptions.ThreadId;
            System.Diagnostics.Trace.Listeners.Add(listener);
        }
        /// <summary>
        /// A new file listener is added on every call, with no check for an existing one, so
        /// repeated calls for the same file write each trace more than once. The all-traces filter
        /// is attached only when traceAll is true; otherwise the listener's default filtering
        /// applies.
        /// </summary>
        private static void AddTextListener(string fileName, bool traceAll) {
            System.Diagnostics.TraceListener listener = new Microsoft.Web.Deployment.TraceListenerHelper.SimpleTextFileTraceListener(fileName);
            listener.TraceOutputOptions = System.Diagnostics.TraceOptions.DateTime | System.Diagnostics.TraceOptions.Timestamp | System.Diagnostics.TraceOptions.ProcessId | System.Diagnostics.TraceOptions.ThreadId;
            if (traceAll) {
                listener.Filter = new Microsoft.Web.Deployment.TraceListenerHelper.AllTracesFilter();
            }
            System.Diagnostics.Trace.Listeners.Add(listener);
        }
    }
}
