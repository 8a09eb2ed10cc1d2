/*
 * Resolves a web server's configuration file locations from optional overrides. Each path property
 * returns its explicit value when one was set, and otherwise combines a name onto its parent:
 * WebServerDirectory gives ConfigurationPath ("config"), which gives applicationHost.config and
 * redirection.config. A derived path is null when its parent is null or empty.
 * ApplicationHostConfigPath and SchemaPath are the exceptions and fall back to the system inetsrv
 * location.
 */
namespace ServerConfiguration
{
    using rf;
    using ip;
    using abs;
    using System;
    using Paths2;
    using Visibility;

    /// <summary>
    /// Paths to the web server's configuration, schema and manifest files.
    /// </summary>
    public class ConfigurationPaths
    {
        private string _applicationHostConfigPath;

        private string _configurationPath;

        private string _redirectionConfigPath;

        private string _webServerDirectory;

        private string _manifestFileName;

        private string _sharedConfigOverride;

        private string _rootWebConfigPath;

        private string _computerName;

        private string _applicationPath;

        /// <summary>
        /// Takes the registry's operation mode at the time the object is created, not when the
        /// property is read.
        /// </summary>
        private Visibility2 _configurationSource = DeploymentProviderRegistry.OperationMode;

        public ConfigurationPaths()
        {
        }

        /// <summary>
        /// An explicit value wins. Otherwise it is derived from ConfigurationPath, for example
        /// "C:\S\config\applicationHost.config" for the server directory "C:\S". When nothing is
        /// set it lies beside the schema folder (%WINDIR%\system32\inetsrv\config).
        /// </summary>
        public string ApplicationHostConfigPath
        {
            get
            {
                // ConfigurationPath is never empty, only null when neither it nor
                // WebServerDirectory is set, so ?? applies exactly then; the fallback cuts the
                // schema path at its last backslash to get the parent folder.
                return ResolvePath(_applicationHostConfigPath, ConfigurationPath ?? SchemaPath.Substring(0, SchemaPath.LastIndexOf('\\')), "applicationHost.config");
            }
            set
            {
                _applicationHostConfigPath = value;
            }
        }

        public string ConfigurationPath
        {
            get
            {
                return ResolvePath(_configurationPath, WebServerDirectory, "config");
            }
            set
            {
                _configurationPath = value;
            }
        }

        public string RedirectionConfigPath
        {
            get
            {
                // Example: with only WebServerDirectory "C:\S" set, this becomes
                // "C:\S\config\redirection.config".
                return ResolvePath(_redirectionConfigPath, ConfigurationPath, "redirection.config");
            }
            set
            {
                _redirectionConfigPath = value;
            }
        }

        /// <summary>
        /// Without a server directory, availability falls back to whether the web server is
        /// installed; any non-empty directory counts as available without a disk check.
        /// </summary>
        internal bool IsWebServerDirectoryAvailable
        {
            get
            {
                if (string.IsNullOrEmpty(WebServerDirectory))
                {
                    return FeatureToggles.IsWebServerInstalled;
                }

                return true;
            }
        }

        /// <summary>
        /// True when the web server's configuration (applicationHost.config) is there to read.
        /// </summary>
        internal bool IsIisAvailable
        {
            get { return System.IO.File.Exists(ApplicationHostConfigPath); }
        }

        public string SchemaPath
        {
            get
            {
                // There is no override; a set server directory always wins, so "C:\S" gives
                // "C:\S\config\schema".
                if (!string.IsNullOrEmpty(WebServerDirectory))
                {
                    return PathHelper.CombineWindowsPath(WebServerDirectory, @"config\schema");
                }

                // A 32-bit process on 64-bit Windows has system32 redirected to SysWOW64;
                // sysnative reaches the real system32 folder.
                if (RuntimeEnvironment.IsWow32OnWin64)
                {
                    return Environment.ExpandEnvironmentVariables(@"%WINDIR%\sysnative\inetsrv\config\schema");
                }

                return Environment.ExpandEnvironmentVariables(@"%WINDIR%\system32\inetsrv\config\schema");
            }
        }

        public string WebServerDirectory
        {
            get
            {
                return _webServerDirectory;
            }
            set
            {
                _webServerDirectory = value;
            }
        }

        public string ManifestFileName
        {
            get
            {
                // An empty value set explicitly also yields the default name.
                if (string.IsNullOrEmpty(_manifestFileName))
                {
                    return "iisexpress.exe.manifest";
                }

                return _manifestFileName;
            }
            set
            {
                _manifestFileName = value;
            }
        }

        public Visibility2 ConfigurationSource
        {
            get
            {
                return _configurationSource;
            }
            set
            {
                _configurationSource = value;
            }
        }

        public string SharedConfigOverride
        {
            get
            {
                return _sharedConfigOverride;
            }
            set
            {
                _sharedConfigOverride = value;
            }
        }

        /// <summary>
        /// The root web.config of the framework that path expansion uses; null when not set.
        /// </summary>
        public string RootWebConfigPath
        {
            get
            {
                return _rootWebConfigPath;
            }
            set
            {
                _rootWebConfigPath = value;
            }
        }

        /// <summary>
        /// The machine whose values path expansion uses; null when not set.
        /// </summary>
        public string ComputerName
        {
            get
            {
                return _computerName;
            }
            set
            {
                _computerName = value;
            }
        }

        /// <summary>
        /// The application path that path expansion uses; null when not set.
        /// </summary>
        public string ApplicationPath
        {
            get
            {
                return _applicationPath;
            }
            set
            {
                _applicationPath = value;
            }
        }

        /// <summary>
        /// True when none of the four path overrides is set; the other properties are not
        /// considered.
        /// </summary>
        internal bool HasNoOverrides
        {
            get
            {
                if (string.IsNullOrEmpty(_applicationHostConfigPath) &&
                    string.IsNullOrEmpty(_configurationPath) &&
                    string.IsNullOrEmpty(_redirectionConfigPath) &&
                    string.IsNullOrEmpty(_webServerDirectory))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// An empty override counts as unset, and the path is then derived from directory.
        /// </summary>
        private static string ResolvePath(string value, string directory, string fileName)
        {
            if (string.IsNullOrEmpty(value))
            {
                return CombineOrNull(directory, fileName);
            }

            return value;
        }

        /// <summary>
        /// Returns null rather than a bare file name, so missing parents propagate as null down the
        /// chain of derived paths.
        /// </summary>
        private static string CombineOrNull(string directory, string fileName)
        {
            string result;
            if (string.IsNullOrEmpty(directory))
            {
                result = null;
            }
            else
            {
                result = PathHelper.CombineWindowsPath(directory, fileName);
            }

            return result;
        }
    }
}
