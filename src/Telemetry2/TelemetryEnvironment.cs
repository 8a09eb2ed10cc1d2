/*
 * Works out, once per process, which host application is running and what that means for
 * telemetry. Host maps the main module's file name to a category, and IsEnabled, TelemetryAssembly
 * and HostVersion all branch on it. The version properties fall back from the host executable to
 * the registry and then to a default. Each value is cached in a static field after its first read;
 * only TelemetryAssembly is looked up again while it is still null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using a;
using DeploymentTracing;
using zf;

namespace Telemetry2
{
    /// <summary>
    /// A helper which assists in obtaining the metadata necessary for sending telemetry.
    /// </summary>
    static class TelemetryEnvironment
    {
        const string VsTelemetryAssemblyName = "Microsoft.VisualStudio.Telemetry";
        const string VsTelemetryFileName = "Microsoft.VisualStudio.Telemetry.dll";

        /// <summary>
        /// Keys are upper-case module names, matched after ToUpperInvariant; names not in the map
        /// leave the host as Unknown.
        /// </summary>
        private static readonly Dictionary<string, AppTypeCategory> s_KnownProcessMap = new Dictionary<string, AppTypeCategory>
        {
            { "DORVODEX.EXE", AppTypeCategory.DorvoDex },
            { "WMSVC.EXE", AppTypeCategory.ServiceEngine },
            { "MSDEPSVC.EXE", AppTypeCategory.ServiceEngine },
            { "DEVENV.EXE", AppTypeCategory.DevEnv },
            { "", AppTypeCategory.Unknown },
        };

        private static AppTypeCategory? _appTypeCategory = null;
        private static bool? _isEnabled = null;
        private static Assembly _vsTelemetryAssembly = null;

        /// <summary>
        /// Returns the "app type" (e.g. DevEnv, ServiceEngine) of the hosting process.
        /// </summary>
        public static AppTypeCategory Host
        {
            get
            {
                if (!_appTypeCategory.HasValue)
                {
                    // Unknown is stored before the lookup, so a failure leaves Unknown cached and
                    // the lookup is never tried again.
                    _appTypeCategory = AppTypeCategory.Unknown;

                    try
                    {
                        string mainModuleName = Process.GetCurrentProcess().MainModule.ModuleName.ToUpperInvariant();
                        if (s_KnownProcessMap.ContainsKey(mainModuleName))
                        {
                            _appTypeCategory = s_KnownProcessMap[mainModuleName];
                        }
                    }
                    catch (Exception e)
                    {
                        TraceForwarder.WriteWarning(
                            e.ToString(),
                            string.Empty,
                            string.Empty);
                    }
                }
                return _appTypeCategory.Value;
            }
        }

        /// <summary>
        /// Returns whether telemetry reporting should be enabled.
        /// </summary>
        public static bool IsEnabled
        {
            get
            {
                if (!_isEnabled.HasValue)
                {
                    // Telemetry is on only when the mode is nonzero and the host is dorvodex or
                    // devenv. The result is cached for the life of the process.
                    _isEnabled = ConnectionLimits.TelemetryMode != 0
                        && (TelemetryEnvironment.Host == AppTypeCategory.DorvoDex || TelemetryEnvironment.Host == AppTypeCategory.DevEnv);
                }
                return _isEnabled.Value;
            }
        }

        /// <summary>
        /// Returns the telemetry module for the current host application.
        /// </summary>
        public static Assembly TelemetryAssembly
        {
            get
            {
                // The cache test is on null, so a host with no telemetry assembly, or a failed
                // load, is looked up again on each access.
                if (_vsTelemetryAssembly == null)
                {
                    AppTypeCategory category = TelemetryEnvironment.Host;
                    switch (category)
                    {
                        case AppTypeCategory.DorvoDex:
                            // if the host is dorvodex.exe, we load Microsoft.VisualStudio.Telemetry.dll from its directory
                            try
                            {
                                // The DLL is expected beside the host executable and is loaded by
                                // path.
                                string assemblyPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), VsTelemetryFileName);
                                _vsTelemetryAssembly = Assembly.LoadFrom(assemblyPath);
                            }
                            catch (Exception e)
                            {
                                TraceForwarder.WriteWarning(
                                    e.ToString(),
                                    string.Empty,
                                    string.Empty);
                            }
                            break;
                        case AppTypeCategory.DevEnv:
                            // if the host is devenv.exe, we can get the Microsoft.VisualStudio.Telemetry assembly
                            // from the AppDomain
                            try
                            {
                                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                                IEnumerable<Assembly> filteredAssemblies = from a
                                                                            in assemblies
                                                                            where
                                                                                string.Equals(a.GetName().Name, VsTelemetryAssemblyName, StringComparison.Ordinal)
                                                                            select a;
                                Assembly vsTelemetryAssembly = filteredAssemblies.FirstOrDefault();
                                // Assemblies loaded for reflection only are passed over, leaving
                                // the cache null.
                                if (vsTelemetryAssembly != null
                                    && !vsTelemetryAssembly.ReflectionOnly)
                                {
                                    _vsTelemetryAssembly = vsTelemetryAssembly;
                                }
                            }
                            catch (Exception e)
                            {
                                TraceForwarder.WriteWarning(
                                    e.ToString(),
                                    string.Empty,
                                    string.Empty);
                            }
                            // Any other host category leaves the result null.
                            break;
                    }
                }
                return _vsTelemetryAssembly;
            }
        }

        #region VS version resolving
        const string VsCommonRegKeyKey = @"Software\Microsoft\VSCommon\";
        const string DefaultVsVersionKey = @"17.0";

        private static string _vsVersion = null;
        /// <summary>
        /// Visual Studio version read from the registry
        /// </summary>
        public static string RegistryVersion
        {
            get
            {
                if (_vsVersion == null)
                {
                    // An empty string marks a finished scan, so a scan that finds nothing is not
                    // repeated.
                    _vsVersion = string.Empty;
                    Version version = new Version(0, 0);
                    // get Visual Studio version from registry
                    try
                    {
                        // If the key is absent, the lookup throws, the warning is logged and the
                        // default is used.
                        using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(VsCommonRegKeyKey))
                        {
                            string[] subKeys = key.GetSubKeyNames();
                            for (int i = 0; i < subKeys.Length; i++)
                            {
                                string subkey = subKeys[i];
                                Version subVersion;
                                // Only subkey names that parse as a Version are compared, and the
                                // highest one wins: with "15.0", "16.0" and "Cache" the result is
                                // "16.0". The start value of 0.0 means a subkey "0.0" is never
                                // chosen.
                                if (Version.TryParse(subkey, out subVersion)
                                    && version.CompareTo(subVersion) < 0)
                                {
                                    version = subVersion;
                                    _vsVersion = subkey;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        TraceForwarder.WriteWarning(
                            e.ToString(),
                            string.Empty,
                            string.Empty);
                    }
                }

                if (string.IsNullOrEmpty(_vsVersion))
                {
                    // With no usable subkey, DefaultVsVersionKey is returned and cached.
                    _vsVersion = DefaultVsVersionKey;
                }

                return _vsVersion;
            }
        }

        private static Version _vsRuntimeVersion = null;
        /// <summary>
        /// Visual Studio runtime version, in the format of 15.0
        /// </summary>
        public static Version HostVersion
        {
            get
            {
                if (_vsRuntimeVersion == null)
                {
                    // Only a DevEnv host reads the version from its own executable; every other
                    // host goes straight to the registry.
                    if (Host == AppTypeCategory.DevEnv)
                    {
                        try
                        {
                            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName);
                            // Only the product major and minor parts are kept, so a file version
                            // of 17.4.2 gives 17.4.
                            _vsRuntimeVersion = new Version(versionInfo.ProductMajorPart, versionInfo.ProductMinorPart);
                        }
                        catch (Exception e)
                        {
                            TraceForwarder.WriteWarning(
                                e.ToString(),
                                string.Empty,
                                string.Empty);
                        }
                    }

                    if (_vsRuntimeVersion == null)
                    {
                        // RegistryVersion holds either a name that already parsed as a Version or
                        // the default, so this parse takes one of those values.
                        _vsRuntimeVersion = new Version(RegistryVersion);
                    }
                }
                return _vsRuntimeVersion;
            }
        }

        private static string _majorMinorVersionString = null;
        /// <summary>
        /// Major - Minor version string, in the format of 15.0
        /// </summary>
        public static string HostVersionString
        {
            get
            {
                if (_majorMinorVersionString == null)
                {
                    // ToString(2) keeps major and minor only, for example 17.0 becomes "17.0".
                    _majorMinorVersionString = HostVersion.ToString(2);
                }
                return _majorMinorVersionString;
            }
        }
        #endregion
    }
}
