/*
 * Provider named "aspNetVersionInfo" that has no key attributes. Its helper gathers registry
 * subkey names that parse as System.Version into a dictionary used as a set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Deployment.Session;
using jw;
using nb;

namespace AspNetVersions
{
    /// <summary>
    /// Provider that reports the installed framework versions.
    /// </summary>
    internal class AspNetVersionInfoProvider : acp.ProviderBase
    {
        public AspNetVersionInfoProvider(DeploymentContext context)
            : base(context)
        {
        }

        public override string ProviderName
        {
            get { return "aspNetVersionInfo"; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            // Returning null means this provider supplies no key attribute data.
            return null;
        }

        /// <summary>
        /// A missing key adds nothing and raises no error. Values stay null, and a name seen again
        /// simply overwrites its entry.
        /// </summary>
        private static void AddVersionSubKeys(string keyPath, Dictionary<string, object> versions)
        {
            using (RegistryKey key = RegistryHelper.OpenKey(keyPath, false, false, false))
            {
                if (key == null)
                {
                    return;
                }

                foreach (string subKeyName in key.GetSubKeyNames())
                {
                    // A cheap filter before parsing: "v4.0" is skipped here, while "4.0.30319"
                    // goes on to be parsed.
                    if (subKeyName.Length == 0 || !char.IsDigit(subKeyName[0]))
                    {
                        continue;
                    }

                    try
                    {
                        // The Version is built only to test the name. "4" has a single component,
                        // so Version throws ArgumentException and the name is skipped.
                        new Version(subKeyName);
                        // Indexer assignment, unlike Add, does not throw on a duplicate name.
                        versions[subKeyName] = null;
                    }
                    catch (FormatException)
                    {
                        // not a version number
                    }
                    catch (OverflowException)
                    {
                        // not a version number
                    }
                    catch (ArgumentException)
                    {
                        // not a version number
                    }
                }
            }
        }
    }
}
