/*
 * Locates dorvodex.exe under the registered install path and checks, once per process, that the
 * runtime and SQL libraries it needs are present. It also checks that the executable's config
 * targets runtime 4.0 or later. LoadProviders runs the executable with help arguments, reads its
 * standard output, and deserializes the settings listed there. CollectProperties builds the same
 * kind of settings by reflecting over a type's bool and enum properties. The executable path, the
 * runtime check and the prerequisite check are cached in static fields.
 */
namespace Deployment.DorvoDex
{
    using EnumSettings;
    using ach;
    using si;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using Deployment.Resources;
    using Deployment2;
    using Deployment3;
    using Installation;
    using Keys;
    using Paths2;
    using SetCollections;
    using Streams;
    using XmlUtilities;
    using yx;

    /// <summary>
    /// Runs dorvodex.exe out of process and checks its prerequisites.
    /// </summary>
    internal static class DorvoDexExecutor
    {
        #region Fields
        /// <summary>
        /// The process name handed to the command runner. ExecutablePath joins it to the install
        /// directory.
        /// </summary>
        internal const string ExecutableName = "dorvodex.exe";
        internal const string CommandFormat = "\"{0}\" {1}";
        internal const string HelpCommandFormat = " -help -source:{0} -serialize";
        private static string _dorvodexExecuteablePath;
        private static bool? isLegacyRuntime;
        /// <summary>
        /// Set only after every prerequisite check passes. A failed check leaves it false, so the
        /// next call checks again.
        /// </summary>
        private static bool isOutOfProcessChecked;
        #endregion Fields

        #region Properties
        /// <summary>
        /// The dorvodex executable file path.
        /// </summary>
        internal static string ExecutablePath
        {
            get
            {
                // The path is combined on first use and reused afterward; an empty cached value is
                // rebuilt.
                if (string.IsNullOrEmpty(_dorvodexExecuteablePath))
                {
                    _dorvodexExecuteablePath = PathHelper.CombineWindowsPath(
                        InstallPaths.RegistryInstallPath,
                        ExecutableName);
                }

                return _dorvodexExecuteablePath;
            }
        }

        /// <summary>
        /// True when the process runs on a runtime older than 4.0.
        /// </summary>
        internal static bool IsLegacyRuntime
        {
            get
            {
                if (!isLegacyRuntime.HasValue)
                {
                    // Major version 2, for example, counts as legacy; 4 or higher does not.
                    if (Environment.Version.Major < 4)
                    {
                        isLegacyRuntime = true;
                    }
                    else
                    {
                        isLegacyRuntime = false;
                    }
                }

                return isLegacyRuntime.Value;
            }
        }
        #endregion

        #region Stream Generation
        /// <summary>
        /// Check the install for CLRv4 runtime and the SQL libraries, if not installed then error out and fail
        /// </summary>
        public static void EnsureFrameworkInstalled()
        {
            if (!isOutOfProcessChecked)
            {
                // Version 4 of the framework counts as installed only when the registry Install
                // value is exactly 1; any other value fails.
                int installNetFX40 = sv.RegistryReader.ReadInt(
                    Microsoft.Win32.Registry.LocalMachine,
                    "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full",
                    "Install");
                if (installNetFX40 != 1)
                {
                    throw new ArchiveException(
                        KeyCode.MissingFramework,
                        StringResources.RequiredFrameworkNotAvailable,
                        4);
                }

                // On an older runtime the SQL libraries are not probed in process. Instead the
                // dorvodex config must target 4.0 or later. Running as dorvodex itself on that
                // runtime fails immediately.
                if (Environment.Version.Major < 4)
                {
                    // This is true only when the entry assembly's simple name is dorvodex,
                    // compared without regard to case. A null entry assembly gives false.
                    bool isConsoleApp = (System
                            .Reflection
                            .Assembly
                            .GetEntryAssembly() != null)
                         && string.Equals(
                                 new System.Reflection.AssemblyName(System.Reflection.Assembly.GetEntryAssembly().FullName).Name,
                                 "dorvodex",
                                 StringComparison.OrdinalIgnoreCase);

                    if (isConsoleApp)
                    {
                        throw new ArchiveException(
                            KeyCode.MissingFramework,
                            StringResources.ExecuteWebDeployAs4orHigher);
                    }

                    // On the older runtime, the SQL libraries cannot be probed, so only the
                    // executable's config is checked.
                    ValidateRuntimeConfig();
                }
                else
                {
                    try
                    {
                        // Reading each property loads its assembly. A DeploymentErrorException
                        // from any of the three is reported as DacFxNotFound.
                        _ = EnvironmentInfo.DacFxAssembly;
                        _ = EnvironmentInfo.DacFxExtensionsAssembly;
                        _ = EnvironmentInfo.DacFxDeploymentAssembly;
                    }
                    catch (DeploymentErrorException e)
                    {
                        throw new ArchiveException(
                            KeyCode.DacFxNotFound,
                            StringResources.DacFxNeededForSQLProvider,
                            e);
                    }

                    try
                    {
                        // Probed separately so that a missing ScriptDom gets its own error code.
                        _ = EnvironmentInfo.ScriptDomAssembly;
                    }
                    catch (DeploymentErrorException e)
                    {
                        throw new ArchiveException(
                            KeyCode.ScriptDomNotFound,
                            StringResources.ScriptDomNeededForSQLProvider,
                            e);
                    }

                    try
                    {
                        // Probed last so that a missing SqlClrTypes gets its own error code as
                        // well.
                        _ = EnvironmentInfo.SqlClrTypesAssembly;
                    }
                    catch (DeploymentErrorException e)
                    {
                        throw new ArchiveException(
                            KeyCode.SqlClrTypesNotFound,
                            StringResources.SqlClrTypesNeededForSQLProvider,
                            e);
                    }
                }

                isOutOfProcessChecked = true;
            }
        }

        /// <summary>
        /// Checks that dorvodex.exe.config targets the 4.0 runtime or later.
        /// </summary>
        /// <returns>True when it does; otherwise an exception is thrown.</returns>
        internal static bool ValidateRuntimeConfig()
        {
            // The config is read from the executable path plus .config. A missing file throws from
            // StreamReader before any check runs.
            using (var streamReader = new StreamReader(ExecutablePath + ".config"))
            using (var reader = System.Xml.XmlReader.Create(streamReader, XmlHelper.CreateSafeReaderSettings()))
            {
                var doc = new System.Xml.XmlDocument {XmlResolver = null};
                doc.Load(reader);
                // Only the first supportedRuntime element is checked, wherever it sits in the
                // document.
                System.Xml.XmlNodeList supportedRuntime = doc.SelectNodes("//supportedRuntime");
                if (supportedRuntime.Count > 0)
                {
                    // Every v is removed without regard to case, so v4.0 becomes 4.0, whose major
                    // version is 4 and passes. v2.0.50727 gives 2 and falls through to the throw.
                    if (new Version(System.Text.RegularExpressions.Regex.Replace(
                            supportedRuntime[0].Attributes["version"].Value,
                            "v",
                            string.Empty,
                            System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Major >= 4)
                    {
                        return true;
                    }
                }
            }

            // Reached when no supportedRuntime element exists or the first one is older than 4, so
            // the method never returns false.
            throw new ArchiveException(
                KeyCode.MissingFramework,
                StringResources.ExecuteWebDeployAs4orHigher);
        }

        /// <summary>
        /// Runs dorvodex.exe to list the settings of a source and adds those not yet added.
        /// </summary>
        public static void LoadProviders(
            SetCollection<string> addedProviders,
            List<DeploymentSetting> providers,
            string sourcePath,
            bool readOnly)
        {
            // A source path of db gives the arguments " -help -source:db -serialize".
            var args = string.Format(CultureInfo.InvariantCulture, HelpCommandFormat, sourcePath);
            EnsureFrameworkInstalled();
            // Prerequisites are checked before the process starts, so a missing framework is
            // reported instead of a failed launch.
            GenerateFromAllArgsOutOfProcess(RunProcess(ExecutablePath, args), addedProviders, providers, readOnly);
        }

        /// <summary>
        /// Runs the executable and returns only its standard output. Standard error is read fully
        /// and then discarded.
        /// </summary>
        internal static string RunProcess(string exefile, string args)
        {
            var si = new ProcessStartInfo(exefile, args)
                     {
                         RedirectStandardError = true,
                         RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = false
                     };

            string raw =  string.Empty;
            using (var exeProcess = Process.Start(si))
            using (var op = exeProcess.StandardOutput)
            using (var er = exeProcess.StandardError)
            {
                // Both streams are drained. Standard error is read asynchronously while standard
                // output is read here, so neither pipe can fill and stall the child.
                var errorRead = er.ReadToEndAsync();
                raw = op.ReadToEnd();
                errorRead.Wait();
            }

            return raw;
        }

        /// <summary>
        /// Reads the serialized settings from the dorvodex.exe output.
        /// </summary>
        private static void GenerateFromAllArgsOutOfProcess(
            string output,
            SetCollection<string> addedProviders,
            List<DeploymentSetting> providers,
            bool readOnly)
        {
            using (var stringReader = new StringReader(output))
            using (var reader = System.Xml.XmlReader.Create(stringReader, XmlHelper.CreateSafeReaderSettings()))
            {
                var doc = new System.Xml.XmlDocument {XmlResolver = null};
                doc.Load(reader);
                // Only the first result element is read. A payload that is not a DeploymentSetting
                // array is silently ignored.
                var ps = StreamHelper.ReadValue(doc.SelectSingleNode("//result").Attributes["data"].Value) as DeploymentSetting[];
                if (ps != null)
                {
                    foreach (var op in ps)
                    {
                        // Names are checked but not added to addedProviders here, so two settings
                        // with the same name in one payload are both added.
                        if (!addedProviders.Contains(op.Name))
                        {
                            providers.Add(op);
                            // Each added setting is marked with the caller's readOnly flag.
                            op.DoAllDependsOnCheck = readOnly;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a setting for each boolean or enum property of the type that was not yet added.
        /// </summary>
        internal static void CollectProperties(
            Type type,
            Dictionary<string, string> propValues,
            List<DeploymentSetting> providers,
            SetCollection<string> addedProviders,
            string sourcePath,
            bool readOnly)
        {
            foreach (System.Reflection.PropertyInfo property in EnvironmentInfo.GetDeclaredProperties(type))
            {
                bool added = false;
                string name = property.Name;
                // Every property name is recorded, including names of properties that are neither
                // bool nor enum and so never get a setting.
                if (!addedProviders.Contains(name))
                {
                    addedProviders.Add(name);
                    added = true;
                }

                if (property.PropertyType == typeof(bool))
                {
                    // A null propValues skips only the name mapping. Settings are still created.
                    if (propValues != null && !propValues.ContainsKey(name))
                    {
                        propValues.Add(name, name);
                    }

                    if (added)
                    {
                        // A setting is created only the first time a name is seen, whether the
                        // earlier call that recorded it was this one or another.
                        providers.Add(new StringSetting(name, sourcePath, readOnly));
                    }
                }
                else if (property.PropertyType.IsSubclassOf(typeof(Enum)))
                {
                    if (propValues != null && !propValues.ContainsKey(name))
                    {
                        propValues.Add(name, name);
                    }

                    if (added)
                    {
                        // The enum type is passed along so the setting can offer that enum's
                        // values.
                        providers.Add(new EnumValuesSetting(name, sourcePath, property.PropertyType, readOnly));
                    }
                }
            }
        }
        #endregion
    }
}
