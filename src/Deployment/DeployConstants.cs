using Flags;
using SectionGroups;
using ResultCodes;
using Permissions;
using Contexts;
using States;
using Steps;
using Access;
using Directives;
using Locations;
using Elements;
using Sections;
using Phases;
using Deployment;
using Native;
using SectionCollections;
using Levels;

namespace Deployment
{
    
    internal static class DeployConstants
    {
        
        /// <summary>
        /// A full path that includes the hive name, unlike the DorvoDex keys below, which are
        /// relative and need a hive chosen separately.
        /// </summary>
        internal const string SqlSharedManagementKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Microsoft SQL Server\\SharedManagem" +
            "entObjects\\CurrentVersion";
        
        /// <summary>
        /// base Path
        /// </summary>
        internal const string DorvoDexKey = "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3";
        
        /// <summary>
        /// A policy path parallel to DorvoDexKey. It lives under Software\Policies rather than the
        /// product key.
        /// </summary>
        internal const string DorvoDexPolicyKey = "Software\\Policies\\Microsoft\\DorvoDex\\3";
        
        /// <summary>
        /// Subkeys of DorvoDexKey repeat its full text, so changing the base path means changing
        /// each of them too.
        /// </summary>
        internal const string DorvoDexExtensibilityKey = "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3\\Extensibility";
        
        internal const string DorvoDexSkipDirectivesKey = "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3\\SkipDirectives";
        
        /// <summary>
        /// Custom MySQL Connector Path to support multiple connectors
        /// </summary>
        internal const string DorvoDexMySqlConnectorKey = "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3\\MySqlConnector";
        
        /// <summary>
        /// Custom Sqlite Path to support multiple sqlite nugets
        /// </summary>
        internal const string DorvoDexSqliteAssemblyKey = "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3\\SqliteAssembly";
        
        /// <summary>
        /// Placeholder tokens are wrapped in pipes so they cannot clash with ordinary path text.
        /// </summary>
        internal const string AppDataToken = "|AppData|";
        
        /// <summary>
        /// Replace the string |DataDirectory| with the app_data folder relative to App web root.
        /// </summary>
        internal const string DataDirectoryToken = "|DataDirectory|";
        
        /// <summary>
        /// Folder name that the data directory token stands for.
        /// </summary>
        internal const string AppDataFolder = "App_Data";
        
        /// <summary>
        /// Replace the string |AppPath| with the app path
        /// </summary>
        internal const string AppPathToken = "|AppPath|";
        
        /// <summary>
        /// Replace the string |siteName| with actual site name.
        /// </summary>
        internal const string SiteNameToken = "|SiteName|";
        
        /// <summary>
        /// Replace the string |AppName| with actual app name.
        /// </summary>
        internal const string AppNameToken = "|AppName|";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string PathAttribute = "path";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string MessageAttribute = "message";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string NameAttribute = "name";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string ProviderAttribute = "provider";
        
        /// <summary>
        /// Host name that names the local machine.
        /// </summary>
        internal const string LocalHost = "localhost";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string IdAttribute = "id";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string ImageAttribute = "image";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string AddElement = "add";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string DescriptionAttribute = "description";
        
        /// <summary>
        /// Elements and Attribute Names
        /// </summary>
        internal const string EnabledAttribute = "enabled";
        
        internal const string UrlPattern = "^(h|f)t{1,2}ps?://";
        
        /// <summary>
        /// Captures each brace group together with its braces. For example "{a}x{b}" gives "{a}"
        /// and "{b}". Braces are not nested.
        /// </summary>
        internal const string BracePattern = "({[^}]*})";
        
        /// <summary>
        /// Http:// for protocol.
        /// </summary>
        internal const string HttpScheme = "http://";
        
        /// <summary>
        /// Matches two literal dollar signs.
        /// </summary>
        internal const string DoubleDollarPattern = "\\$\\$";
        
        /// <summary>
        /// In a regex replacement "$$" yields one "$", so these eight characters produce four
        /// dollars. Used with the pattern above, "a$$b" becomes "a$$$$b".
        /// </summary>
        internal const string DoubleDollarReplacement = "$$$$$$$$";
        
        /// <summary>
        /// Matches runs of two or more backslashes. For example "a\\\b" contains one match of
        /// length three.
        /// </summary>
        internal const string RepeatedBackslashPattern = "\\\\{2,}";
        
        /// <summary>
        /// Matches the whole assignment including the trailing comma. For example "DEFAULT_DATABASE
        /// = [x]," is one match, with any spaces around "=".
        /// </summary>
        internal const string DefaultDatabasePattern = "DEFAULT_DATABASE\\s*=\\s*\\[[^\\]]*\\],";
        
        internal const string DirectoryListingPattern = "([\\d-:\\s]*)([A|P]M)\\s*(<DIR>)\\s([^$]*)$";
        
        internal const string DirectoryEntryPattern = "([\\d-:\\s]*)([A|P]M)\\s*([0-9]*)\\s([^$]*)";
        
        internal const string MySqlKey = "Software\\MySQL AB";
        
        /// <summary>
        /// The Wow6432Node copy of MySqlKey, used for the 32-bit registry view on 64-bit Windows.
        /// </summary>
        internal const string MySqlWow64Key = "Software\\Wow6432Node\\MySQL AB";
        
        /// <summary>
        /// Value name read under the MySQL keys.
        /// </summary>
        internal const string LocationAttribute = "Location";
        
        /// <summary>
        /// Environment variables must be expanded before these paths are used.
        /// </summary>
        internal const string MySqlDumpProgramFilesPath = "%ProgramFiles%\\MySQL\\MySQL Server 5.1\\bin\\mysqldump.exe";
        
        internal const string MySqlDumpProgramW6432Path = "%ProgramW6432%\\MySQL\\MySQL Server 5.1\\bin\\mysqldump.exe";
        
        internal const string MySqlDumpBinSuffix = "\\bin\\mysqldump.exe";
        
        internal const string MultipleActiveResultSetsSetting = "MultipleActiveResultSets";
        
        internal const string PasswordAttribute = "password";
        
        /// <summary>
        /// Case-sensitive and anchored at the end, so "x.SDF" does not match.
        /// </summary>
        internal const string SdfFilePattern = "\\.sdf$";
        
        /// <summary>
        /// The description of the setparameter that is auto-generated by the agent in replace db setparameter scenario.
        /// </summary>
        internal const string AutogeneratedParameterDescription = "Autogenerated Parameter to replace default db";
        
        /// <summary>
        /// Incremental Sync Defines
        /// </summary>
        internal const string IncrementalOption = "incremental";
        
        internal const string WebAppOption = "webApp";
        
        /// <summary>
        /// The spelling "Continous" is part of the name and must stay as written to match.
        /// </summary>
        internal const string ContinousProviderName = "DorvoDex.Continous";
        
        internal const string ComputerNameLabel = "Computer Name";
        
        internal const string DeploymentBaseOptionName = "DeploymentBaseOption";
        
        internal const string AnonymousAuthenticationSetting = "system.webServer/security/authentication/anonymousAuthentication";
        
        internal const string HttpUserAgentVariable = "DORVODEX_HTTP_USER_AGENT";
        
        internal const string CommaSeparator = ",";
        
        internal const string RenameLockedFilesVariable = "DORVODEX_RENAME_LOCKED_FILES";
        
        internal const string DiscoveryFileName = "discovery.xml";
        
        internal const string IntegratedMode = "Integrated";
        
        internal const string ClassicMode = "Classic";
        
        internal const string FrameworkVersionV2 = "v2.0";
        
        internal const string ParameterNameAttribute = "parameterName";
        
        internal const string IgnoreAttribute = "ignore";
        
        internal const string SourceAttribute = "source";
        
        internal const string AntaresModeVariable = "DorvoDexAntaresMode";
        
        internal const string WebHostingFrameworkKey = "SOFTWARE\\Microsoft\\IIS Extensions\\Web Hosting Framework";
        
        internal const string InstallValue = "Install";
        
        internal const string HomeSitePath = "%HOME%\\site\\";
        
        internal const string NetFrameworkKey = "Software\\Microsoft\\.NETFramework";
        
        internal const string InstallRootValue = "InstallRoot";
        
        internal const string NetFrameworkSetupKey = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP";
        
        internal const string Version71 = "7.1.0.0";
        
        /// <summary>
        /// The version in this name must match Version71 above.
        /// </summary>
        internal const string DeployAssemblyFullName = "Microsoft.web.deployment, Version=7.1.0.0, Culture=neutral, PublicKeyToken=3" +
            "1bf3856ad364e35";
        
        internal const string DeploymentNamespace = "Microsoft.Web.Deployment";
        
        internal const string DelegationNamespace = "Microsoft.Web.Delegation";
        
        internal const string TraceLevelTypeName = "System.Diagnostics.TraceLevel";
        
        internal const string SystemNamespace = "System";
        
        /// <summary>
        /// The dot is escaped so that only a literal ".axd" matches. The pattern is not anchored.
        /// </summary>
        internal const string DorvoDexHandlerPattern = "/dorvodex\\.axd";
        
        /// <summary>
        /// 64 KiB, which is 65536 bytes.
        /// </summary>
        internal const int BufferSize = 65536;
        
        /// <summary>
        /// 1 MiB, which is 1048576 bytes, or sixteen times BufferSize. It is uint while BufferSize
        /// is int, so comparing the two needs a cast.
        /// </summary>
        internal const uint MaxBufferSize = 1048576U;
        
        internal const int RetryCount = 5;
        
        /// <summary>
        /// Includes the hive and a trailing backslash, so a subkey name can be appended directly.
        /// </summary>
        internal const string IisExtensionsKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\IIS Extensions\\";
        
        /// <summary>
        /// These are the constants used for the Beta extensions for DorvoDex
        /// </summary>
        internal const string DynamicIpRestrictionName = "DynIPRst";
        
        /// <summary>
        /// These are the constants used for the Beta extensions for DorvoDex
        /// </summary>
        internal const string DynamicIpRestrictionsBetaName = "dynamicIPRestrictionsBeta";
        
        /// <summary>
        /// These are the constants used for the Beta extensions for DorvoDex
        /// </summary>
        internal const string DynamicIpRestrictionsDisplayName = "Dynamic IP Restrictions Beta";
        
        /// <summary>
        /// These are the constants used for the Beta extensions for DorvoDex
        /// </summary>
        internal const string AppWarmUpName = "Application WarmUp";
        
        /// <summary>
        /// These are the constants used for the Beta extensions for DorvoDex
        /// </summary>
        internal const string AppWarmUpBetaName = "AppWarmUpBeta";
        
        /// <summary>
        /// These are the constants used for the Beta extensions for DorvoDex
        /// </summary>
        internal const string AppWarmUpDisplayName = "App Warm Up Beta";
        
        /// <summary>
        /// These are the constants for the dacpac
        /// </summary>
        internal const string SourceOption = "source";
        
        /// <summary>
        /// These are the constants for the dacpac
        /// </summary>
        internal const string DestinationAttribute = "destination";
        
        /// <summary>
        /// These are the constants for the dacpac
        /// </summary>
        internal const string UseDacpacOption = "usedacpac";
        
        /// <summary>
        /// Lowercase ASCII letters and whitespace only. The empty string also matches.
        /// </summary>
        internal const string LowerCasePattern = "^[a-z\\s]*$";
    }
}
