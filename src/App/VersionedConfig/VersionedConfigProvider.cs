/*
 * Represents one framework version's machine-level configuration file. GetAttributes loads that
 * file's ManifestDocument, reusing one already stored in the deployment context under the version
 * key, and reports the version as Major.Minor. AddChild then passes location and configSections
 * elements to that document, so GetAttributes must run before AddChild. Static helpers derive the
 * version from a file path, find machine.config or web.config for a version on Windows or Mono,
 * and read the NetFxVersion setting.
 */
using Deployment.Resources;
using Deployment.Session;
using Deployment2;
using Keys;
using Manifests2;
using Providers4;
using SettingsCollections;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using fy;
using nb;
using pe;

namespace App.VersionedConfig
{
    internal class VersionedConfigProvider : acp.ProviderBase
    {
        public const string VersionKey = "version";
        private string _version;
        private string _currentFxVersionPath;
        /// <summary>
        /// Used both as the provider name and as the key for storing the parsed document in
        /// Context, so providers given the same value share one ManifestDocument.
        /// </summary>
        private string _currentFxVersion;
        private ManifestDocument _handler;
        public VersionedConfigProvider(ProviderInfo instance, DeploymentContext syncContext, string currentFxVersion, string currentFxVersionPath, string version) : base(instance, syncContext)
        {
            _currentFxVersion = currentFxVersion;
            _currentFxVersionPath = currentFxVersionPath;
            _version = version;
        }

        public override void GetAttributes(aab.AttributeWriter context)
        {
            try
            {
                // The reported version comes from the path; for example,
                // ...\Framework64\v4.0.30319\CONFIG\machine.config gives "4.0".
                string currentFxVersion = ExtractVersion(_currentFxVersionPath);
                _handler = (ManifestDocument)Context.GetValue(_currentFxVersion);
                if (_handler == null)
                {
                    _handler = new ManifestDocument(Context, _currentFxVersionPath);
                    Context.SetValue(_currentFxVersion, _handler);
                }
                context.Add(new AttributeData(VersionKey, currentFxVersion, AttributeKind.String));
            }
            catch (Exception ex)
            {
                // These four exception types become a DeploymentException naming the requested
                // version; any other exception is rethrown unchanged.
                if (ex is System.IO.IOException || ex is UnauthorizedAccessException || ex is System.Xml.XmlException || ex is System.Security.SecurityException)
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(ex, StringResources.CannotFindConfigurationFile, new object[] { _version });
                }
                throw;
            }
        }

        public override string ProviderName
        {
            get { return _currentFxVersion; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            // The key attribute holds the requested version string, although it is named "path".
            return new AttributeData("path", _version, AttributeKind.String);
        }

        public override acp.ProviderBase AddChild(SyncItem element, int ordinal, bool bIsSkippable)
        {
            // only if its a location or config section
            if (element.Name == "location" || element.Name == "configSections")
            {
                // The element is added to the provider that the document resolves for it, and that
                // provider is returned; any other element name returns null.
                acp.ProviderBase baseObject = _handler.ResolveLocation(Context, element, _version);
                baseObject.Add(element, bIsSkippable);
                return baseObject;
            }
            return null;
        }

        internal static string ExtractVersion(string fileName)
        {
            // Windows example: the parts end in "v4.0.30319", "CONFIG", "machine.config"; the
            // second-to-last part equals "config", so the folder index is Length-3, giving
            // "v4.0.30319", then "4.0". With /etc/mono/4.5/machine.config, the second-to-last part
            // "4.5" is used directly. A folder name without a dot leaves no version[1], and
            // indexing it throws.
            string[] split = fileName.Split('\\', '/');
            // Mono keeps the file in its version folder itself (/etc/mono/4.5/machine.config).
            int folder = split[split.Length - 2].Equals("config", StringComparison.OrdinalIgnoreCase) ? split.Length - 3 : split.Length - 2;
            string[] version = split[folder].TrimStart('v').Split('.');
            return string.Format("{0}.{1}", version[0], version[1]);
        }

        internal static string GetWebConfigPath(string machineConfigFilePath)
        {
            // GetMachineConfigPath lower-cases its result, so the case-sensitive Replace finds
            // "machine.config" and gives the web.config in the same folder.
            return GetMachineConfigPath(machineConfigFilePath).Replace("machine.config", "web.config");
        }

        internal static string GetMachineConfigPath(string version)
        {
            string machineConfigText = null;
            // None -> fetch from CLR
            if (!String.IsNullOrEmpty(version))
            {
                // Need netFxVersion in form of Major.Minor
                string[] split = version.Split('.');
                // Normalises to Major.Minor: "4" becomes "4.0" and "4.5.2" becomes "4.5";
                // GetFxPath then takes a framework folder whose name, without a leading v, starts
                // with that text, so "4.0" matches v4.0.30319.
                System.Text.StringBuilder net11Version = new System.Text.StringBuilder();
                net11Version.Append(split[0]);
                if (split.Length > 1)
                {
                    net11Version.Append("." + split[1]);
                }
                else
                {
                    net11Version.Append(".0");
                }
                // On Windows the file is under the version folder's CONFIG subfolder, and on Mono
                // it is directly in the version folder; the whole path is lower-cased.
                machineConfigText = GetFxPath(net11Version.ToString()) + (jc.RuntimeContext.IsNonWindowsPlatform ? "/machine.config" : "\\CONFIG\\machine.config");
                machineConfigText = machineConfigText.ToLowerInvariant();
            }
            else
            {
                // With no version given, the running runtime's own machine.config path is used.
                ConfigurationFileMap map = new ConfigurationFileMap();
                machineConfigText = map.MachineConfigFilename;
                machineConfigText = machineConfigText.ToLowerInvariant();
            }

            return machineConfigText;
        }

        private static string GetFxPath(string version)
        {
            IList<string> frameworkDirectories = GetFrameworkDirectories();
            StringBuilder foundVersions = new StringBuilder();
            foreach (string frameworkDirectory in frameworkDirectories)
            {
                string directoryName = System.IO.Path.GetFileName(frameworkDirectory);
                foundVersions.Append(directoryName.TrimStart('v') + ", ");
                // Mono's version folders (/etc/mono/4.5) have no "v".
                if (directoryName.TrimStart('v').StartsWith(version, StringComparison.OrdinalIgnoreCase))
                {
                    return frameworkDirectory;
                }
            }
            // Drops the trailing ", " so the error lists the versions seen, such as "2.0.50727,
            // 4.0.30319".
            foundVersions.Length = foundVersions.Length - 2;
            throw new DeploymentErrorException(KeyCode.NetFxVersionNotFound, StringResources.NetFxVersionNotFound, new object[] { foundVersions.ToString() });
        }

        private static IList<string> GetFrameworkDirectories()
        {
            IList<string> frameworkDirectories = new List<string>();
            if (jc.RuntimeContext.IsNonWindowsPlatform)
            {
                // Off Windows the framework's configuration files are Mono's own: one folder a
                // version beside the runtime's machine.config (/etc/mono/4.0, /etc/mono/4.5).
                string monoRoot = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(new ConfigurationFileMap().MachineConfigFilename));
                foreach (string directory in Directory.GetDirectories(monoRoot))
                {
                    if (File.Exists(System.IO.Path.Combine(directory, "machine.config")))
                    {
                        frameworkDirectories.Add(directory);
                    }
                }
                return frameworkDirectories;
            }
            // Uses %SystemRoot%\Microsoft.NET\Framework64 in a 64-bit process and Framework
            // otherwise; only folders that have a CONFIG subfolder are kept.
            string netFxRoot = Environment.GetEnvironmentVariable("SystemRoot") + "\\Microsoft.NET\\";
            string frameworkRoot = abs.RuntimeEnvironment.Is64Bit ? netFxRoot + "Framework64" : netFxRoot + "Framework";
            foreach (string directory in Directory.GetDirectories(frameworkRoot))
            {
                if (Directory.Exists(directory + "\\CONFIG"))
                {
                    frameworkDirectories.Add(directory);
                }
            }
            return frameworkDirectories;
        }

        internal static string GetNetFxVersion(SettingsCollection settings)
        {
            mf.ComponentSetting setting;
            // The TryGetItem result is not checked, so only a null item leads to null; a value
            // that is not a string also gives null.
            settings.TryGetItem("NetFxVersion", out setting);
            if (setting != null)
            {
                return setting.Value as string;
            }
            return null;
        }
    }
}
