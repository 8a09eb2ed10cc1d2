/*
 * Holds two fixed tables of Microsoft.Web.Deployment.DependencyComponent data: a list of
 * ComponentInfo entries and a list of ComponentMap entries. Each map ties a server module name to
 * one of those components, by name and by position in the info array. Static initializers build
 * both tables once, and read-only properties hand out the same arrays every time. The maps depend
 * on the info array's order, because each one stores a position in it rather than a reference to
 * an entry.
 */
namespace Deployment.Iis {
    /// <summary>
    /// The class is static, and its only state is the two array fields, which are assigned once
    /// during type initialization.
    /// </summary>
    internal static class IisComponentRegistry {
        /// <summary>
        /// The property is get-only, but the array is not read-only: writing into an element
        /// changes the table for every later reader, since no copy is made.
        /// </summary>
        internal static Microsoft.Web.Deployment.DependencyComponent.ComponentInfo[] ComponentInfos {
            get {
                // The first read of either property triggers type initialization, which builds
                // both arrays even when only one is needed.
                return componentInfos;
            }
        }
        /// <summary>
        /// Each element's index must be a valid position in ComponentInfos, from 0 through 37.
        /// </summary>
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
            // The array has 38 entries, at positions 0 through 37. Appending after CertProvider at
            // 37 leaves every map index valid. Inserting a new entry at 5 would move ASPNET to 6
            // and Authorization to 7, so UrlAuthorizationModule's stored 6 would then point at
            // ASPNET.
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
            // The 27 maps cover 25 distinct components. Thirteen positions have no module pointing
            // at them, among them PassportAuthentication at 4, ASPNET at 5, FTPServer at 13 and
            // W3SVC at 34. Each module name appears only once. Module names do not always resemble
            // their component: ConfigurationValidationModule maps to NetFxExtensibility and
            // CustomErrorModule maps to HttpErrors, so the mapping comes from these entries, not
            // from name patterns.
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
        /// <summary>
        /// This field is declared after componentInfos, but CreateComponentMaps never reads that
        /// field, so the two initializers do not depend on each other. The indexes are plain
        /// integers and are not checked against componentInfos when the type loads.
        /// </summary>
        private static Microsoft.Web.Deployment.DependencyComponent.ComponentMap[] componentMaps = CreateComponentMaps();
    }
}
