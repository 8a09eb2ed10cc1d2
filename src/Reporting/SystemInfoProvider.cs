/*
 * Reports facts about the local machine as attributes: the OS version and Windows directory (or
 * only the OS version off Windows), the machine name, an optional hidden padding string, the
 * processor architecture and two product version strings. GetChildProviders adds the IIS version
 * provider as a child. SystemInfoXml returns the two product versions as a one-element XML string
 * built once per process. Expected access failures are wrapped in a DeploymentException.
 */
using System;
using System.IO;
using System.Security;
using System.Xml;
using aab;
using abs;
using acp;
using Deployment.Resources;
using Deployment.Session;
using Installation;
using jw;
using mf;
using Microsoft.Win32;
using nb;
using pe;
using Providers4;
using SettingsBase;
using XmlUtilities;

namespace Reporting
{
    internal class SystemInfoProvider : ProviderBase
    {
        internal const string SystemInfoElement = "systemInfo";
        /// <summary>
        /// Length, in characters, of the padding attribute.
        /// </summary>
        private const int _minimumPaddingBufferPadding = 49152;

        /// <summary>
        /// Backing.
        /// </summary>
        static string _serializableGoop;

        internal const string DorvoDexVersionKey = "dorvodexVersion";
        internal const string BuildVersionKey = "buildVersion";

        public SystemInfoProvider(ProviderInfo info, DeploymentContext context)
            : base(info, context)
        {
        }

        public override string ProviderName
        {
            get { return SystemInfoElement; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public override void GetAttributes(AttributeWriter attrs)
        {
            try
            {
                if (jc.RuntimeContext.IsNonWindowsPlatform)
                {
                    // Off Windows the registry has no Windows NT key: the version is the system's.
                    attrs.Add(new AttributeData("osVersion", Environment.OSVersion.Version.ToString(2)));
                }
                else
                {
                // Info from registry
                RegistryKey key = RegistryHelper.OpenKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", true);
                try
                {
                    // Both values are cast to string, so a value stored with another registry type
                    // throws InvalidCastException; a missing value gives null.
                    string osVersion = (string)key.GetValue("CurrentVersion");
                    attrs.Add(new AttributeData("osVersion", osVersion));
                    string win5Dir = (string)key.GetValue("SystemRoot");
                    attrs.Add(new AttributeData("winDir", win5Dir));
                }
                finally
                {
                    if (null != key)
                    {
                        key.Dispose();
                    }
                }
                }

                // Info from environment
                attrs.Add(new AttributeData("machineName", System.Environment.MachineName));

                ComponentSetting nextCheckSyncTuningSync;
                // The padding is added only when the native info has a showConnectionData
                // component whose value is the boolean true; a value that is not a bool makes the
                // cast throw.
                if ((null != Info.Native) && 
                    (Info.Native.Components.TryGetItem("showConnectionData", out nextCheckSyncTuningSync)) &&
                    (null != nextCheckSyncTuningSync.Value) && ((bool)nextCheckSyncTuningSync.Value == true))
                {
                    // Fills a string with _minimumPaddingBufferPadding copies of 'A' and adds it
                    // as a hidden attribute.
                    char[] extraData = new char[_minimumPaddingBufferPadding];
                    for (int i = 0; i < extraData.Length; i++)
                    {
                        extraData[i] = 'A';
                    }
                    attrs.Add(new AttributeData("paddingData", new string(extraData),
                        AttributeKind.Hidden));
                }

                string procArchitecture = null;
                // Any process that is not 32-bit is reported as x64.
                if (RuntimeEnvironment.Is32Bit)
                {
                    procArchitecture = "x86";
                }
                else
                {
                    procArchitecture = "x64";
                }

                attrs.Add(new AttributeData("processorArchitecture", procArchitecture));
                attrs.Add(new AttributeData(DorvoDexVersionKey, SettingsBaseType.Version.ToString()));
                attrs.Add(new AttributeData(BuildVersionKey, InstallPaths.ProductName));
            }
            catch (Exception ex)
            {
                // Registry, file and permission failures become a DeploymentException that uses
                // the provider description as its message. Any other exception is rethrown
                // unchanged by the bare throw, which keeps its stack trace.
                if ((ex is IOException) || (ex is UnauthorizedAccessException) || (ex is SecurityException))
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(ex, StringResources.SystemInfoProviderDescription);
                }
                throw;
            }
        }

        /// <summary>
        /// The web server's versions (iisSystemInfo) are part of the system info.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<ProviderBase> GetChildProviders()
        {
            // Creates a new child instance on each call, so its registry read happens again every
            // time the children are enumerated.
            return new ProviderBase[] { new IisInfo.IisSystemInfoProvider(Context) };
        }

        static internal string SystemInfoXml
        {
            get
            {
                // Built on first use and then reused for the rest of the process; the result is a
                // systemInfo element carrying the dorvodexVersion and buildVersion values that
                // GetAttributes also reports.
                if (string.IsNullOrEmpty(_serializableGoop))
                {
                    using (StringReader xmlTargetInMemory = new StringReader("<systemInfo/>"))
                    using (XmlReader reader = XmlReader.Create(xmlTargetInMemory, XmlHelper.CreateSafeReaderSettings()))
                    {
                        XmlDocument targetMachineDocument = new XmlDocument();
                        // A null resolver stops the document from fetching external resources
                        // while it loads.
                        targetMachineDocument.XmlResolver = null;
                        targetMachineDocument.Load(reader);
                        targetMachineDocument.DocumentElement.SetAttribute(DorvoDexVersionKey, SettingsBaseType.Version.ToString());
                        targetMachineDocument.DocumentElement.SetAttribute(BuildVersionKey, InstallPaths.ProductName);
                        _serializableGoop = targetMachineDocument.OuterXml;
                    }
                }
                return _serializableGoop;
            }
        }

    }
}
