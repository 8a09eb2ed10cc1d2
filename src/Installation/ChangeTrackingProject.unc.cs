/*
 * Works out install locations and version numbers for the running product, computing each on first
 * access and keeping it in a static field. A string value counts as missing while it is null or
 * empty, so an empty result is computed again on the next access. WorkingDirectory builds on
 * RegistryInstallPath, AssemblyDirectory and ExecutablePath, and ProgramFilesDeployPath builds on
 * RegistryInstallPath.
 */
using System;
using System.IO;
using a;
using abs;
using an;
using App.TraceHelpers;
using Deployment.Resources;
using Paths2;
using VersionInfo2;
using vz;

namespace Installation
{
    internal static class InstallPaths
    {
        private static AssemblyVersionInfo _versionInfo;
        private static System.Version _minimumVersion;
        private static System.Version _productVersion;
        private static string _executablePath;
        private static string _registryInstallPath;
        private static string _workingDirectory;

        /// <summary>
        /// Retrieve the path of the executing exe.
        /// </summary>
        internal static string ExecutablePath
        {
            get 
            {
                if (String.IsNullOrEmpty(_executablePath))
                {
                    _executablePath = GetEntryAssemblyLocation();
                }

                return _executablePath;
            }
        }

        internal static string AssemblyDirectory
        {
            get
            {
                string directory;
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                // An assembly loaded from the global assembly cache yields an empty string rather
                // than its cache location, which lets WorkingDirectory fall through to its next
                // source.
                if (!assembly.GlobalAssemblyCache)
                {
                    directory = System.IO.Path.GetDirectoryName(assembly.Location);
                }
                else
                {
                    directory = String.Empty;
                }

                return (directory);
            }
        }

        /// <summary>
        /// Retrieve the install path read from the registry
        /// </summary>
        internal static string RegistryInstallPath
        {
            get 
            {
                if (String.IsNullOrEmpty(_registryInstallPath))
                {
                    _registryInstallPath = ComputeRegistryInstallPath();
                }

                return _registryInstallPath;
            }
        }

        /// <summary>
        /// Retrieve the "Microsoft Web Deploy" folder beside the registry install path.
        /// </summary>
        internal static string ProgramFilesDeployPath
        {
            get
            {
                string directory;
                if (!String.IsNullOrEmpty(RegistryInstallPath))
                {
                    // Takes the parent of the install path and appends a fixed folder name: for
                    // 'C:\Tools\Bin' the parent is 'C:\Tools', and the result is 'C:\Tools\'
                    // followed by that name. An empty install path gives an empty result.
                    directory = PathHelper.CombineWindowsPath(new DirectoryInfo(RegistryInstallPath).Parent.FullName,
                        "Microsoft Web Deploy");
                }
                else
                {
                    directory = String.Empty;
                }
                
                return directory;
            }
        }

        internal static string WorkingDirectory
        {
            get
            {
                if (String.IsNullOrEmpty(_workingDirectory))
                {
                    // Sources are tried in this order: the registry install path, this assembly's
                    // directory, the entry executable's directory, then the process's current
                    // directory. The first non-empty one is kept for the rest of the process.
                    string directory = RegistryInstallPath;
                    if (String.IsNullOrEmpty(directory))
                    {
                        directory = AssemblyDirectory;
                    }

                    if (String.IsNullOrEmpty(directory))
                    {
                        directory = Path.GetDirectoryName(ExecutablePath);
                    }

                    if (String.IsNullOrEmpty(directory))
                    {
                        directory = Environment.CurrentDirectory;
                    }
                    _workingDirectory = directory;
                }
                return _workingDirectory;
            }
        }

        /// <summary>
        /// Internal product's build version.
        /// </summary>
        private static AssemblyVersionInfo VersionInfo
        {
            get
            {
                if (null == _versionInfo)
                {
                    _versionInfo = new AssemblyVersionInfo(System.Reflection.Assembly.GetExecutingAssembly());
                }
                return _versionInfo;
            }
        }

        internal static string ProductName
        {
            // Returns the version info's ProductVersion text, which SystemInfoProvider reports as
            // the build version.
            get { return VersionInfo.ProductVersion; }
        }

        internal static System.Version ProductVersion
        {
            get
            {
                if (null == _productVersion)
                {
                    // An override from ConnectionLimits takes precedence over the assembly's file
                    // version. Whichever one is chosen is cached, so a later change to the
                    // override is not seen.
                    System.Version version = ConnectionLimits.ProductVersionOverride;
                    if (null == version)
                    {
                        _productVersion = VersionInfo.FileVersion;
                    }
                    else
                    {
                        _productVersion = version;
                    }
                }
                return _productVersion;
            }
        }

        internal static System.Version MinimumVersion
        {
            get
            {
                if (null == _minimumVersion)
                {
                    // Follows the same pattern as ProductVersion: the override if there is one,
                    // else AssemblyVersionInfo.ModernVersion, cached on first use.
                    System.Version version = ConnectionLimits.MinimumVersionOverride;
                    if (null == version)
                    {
                        _minimumVersion = AssemblyVersionInfo.ModernVersion;
                    }
                    else
                    {
                        _minimumVersion = version;
                    }
                }
                return _minimumVersion;
            }
        }

        private static string GetEntryAssemblyLocation()
        {
            System.Reflection.Assembly entryAssemblyFu = System.Reflection.Assembly.GetEntryAssembly();
            // GetEntryAssembly returns null when the process was not started by a managed
            // executable, for example when unmanaged code hosts the runtime. In that case the
            // first command-line argument, normally the program path, is used, or null if there
            // are no arguments.
            string pathToRTLib = entryAssemblyFu != null ? entryAssemblyFu.Location : null;
            if (pathToRTLib != null)
                return pathToRTLib;

            string[] cmdLineArgument = Environment.GetCommandLineArgs();
            return cmdLineArgument.Length > 0 ? cmdLineArgument[0] : null;
        }

        private static string ComputeRegistryInstallPath()
        {
            string path;
            // Is64Bit is tested first, so only a 32-bit process on 64-bit Windows reads
            // WowInstallPath; 64-bit and plain 32-bit processes both read InstallPath.
            if (RuntimeEnvironment.Is64Bit)
            {
                path = ConnectionLimits.InstallPath;
            }
            else if (RuntimeEnvironment.IsWow32OnWin64)
            {
                path = ConnectionLimits.WowInstallPath;
            }
            else
            {
                path = ConnectionLimits.InstallPath;
            }
            
            if (!String.IsNullOrEmpty(path))
            {
                return path;
            }

            // Because RegistryInstallPath does not cache an empty path, this warning is logged
            // again on every access for as long as the value stays missing.
            TraceHelper.LogWarning(LogLevel.Warning,
                StringFormatter.Format(StringResources.InvalidRegistryKey,
                "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3@install path"));

            return String.Empty;
        }
    }
}
