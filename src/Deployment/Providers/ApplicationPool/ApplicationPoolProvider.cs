/*
 * Checks, when an application is being created, that the application pool settings requested on
 * the destination agree with what the server reports for the application. ApplyApplicationPool
 * filters the change set and reads the pool name. GetAppPoolSettings collects the non-empty
 * setting attributes named in AppPoolSetting.SettingNames. VerifyAppPoolSettings then opens an
 * AppPoolManager for the application path and compares each value, throwing on the first mismatch.
 */
using System;
using System.Collections.Generic;
using an;
using App.IisVersions;
using AppPools;
using Deployment.Resources;
using Deployment.Session;
using fy;
using Keys;
using ml;
using ServerConfiguration;
using zg;
using zl;

namespace Deployment.Providers.ApplicationPool
{
    internal class ApplicationPoolProvider
    {
        public const double DefaultRatio = 0.5d;

        /// <summary>
        /// Verifies, when an application is created, that the application pool settings
        /// requested on the destination match those of the application's pool.
        /// </summary>
        /// <param name="changeSet"></param>
        /// <param name="destination"></param>
        internal static void ApplyApplicationPool(SyncItem changeSet, SyncItem destination)
        {
            // Any other change set name returns without checking anything.
            if (changeSet.Name == "createApp")
            {
                string appPoolName;
                ConfigurationPaths credentials = changeSet.Context.Credentials;
                // The check runs only when one of these two version checks on the credentials
                // holds.
                if (IisVersionChecks.IsFirstConfigMode(credentials) || IisVersionChecks.ShouldSkipFileValidation(credentials))
                {
                    // A missing or empty applicationPool attribute skips verification.
                    if (TryGetDestPackageAppPool(changeSet.Attributes, out appPoolName))
                    {
                        // The application's own path: within an iisApp its key is the source's.
                        ct.RuleApplicationHandler application = changeSet.Provider as ct.RuleApplicationHandler;
                        // When the provider is not a RuleApplicationHandler, the change set's
                        // provider path serves as the application path.
                        VerifyAppPoolSettings(appPoolName, destination.Attributes, changeSet.Context, application != null ? application.ApplicationPath : changeSet.ProviderPath);
                    }
                }
            }
        }

        private static void VerifyAppPoolSettings(string appPoolName, AttributeCollection destinationAttributes, DeploymentContext context, string appPath)
        {
            List<ConfigAttribute> settings = GetAppPoolSettings(destinationAttributes);
            // With no requested settings, no AppPoolManager is opened.
            if (settings.Count > 0)
            {
                using (AppPoolManager appPoolManager = AppPoolManager.OpenForApplication(appPath, context))
                {
                    foreach (ConfigAttribute setting in settings)
                    {
                        string expectedValue = setting.GetValue<string>();
                        string actualValue = appPoolManager.GetClosestApplicationPoolProperty(setting.Name);
                        // The comparison ignores case, so v4.0 equals V4.0; a null property read
                        // from the server differs from any non-empty expected value.
                        if (!string.Equals(expectedValue, actualValue, StringComparison.OrdinalIgnoreCase))
                        {
                            string message = StringFormatter.Format(StringResources.CreateAppDoesNotHaveMatchingAppPoolSettings, new object[] { setting.Name, actualValue, expectedValue });
                            // Settings after the first mismatch are not examined.
                            throw new DeployException(KeyCode.AppPoolSettingsMismatch, message, message);
                        }
                    }
                }
            }
        }

        private static bool TryGetDestPackageAppPool(AttributeCollection attributes, out string appPoolName)
        {
            ConfigAttribute appPool;
            if (attributes.TryGetValue("applicationPool", out appPool) && !string.IsNullOrEmpty(appPool.GetValue<string>()))
            {
                appPoolName = appPool.GetValue<string>();
                return true;
            }
            appPoolName = null;
            return false;
        }

        private static List<ConfigAttribute> GetAppPoolSettings(AttributeCollection attributes)
        {
            List<ConfigAttribute> settings = new List<ConfigAttribute>();
            foreach (string settingName in AppPoolSetting.SettingNames)
            {
                ConfigAttribute setting;
                // Attributes with empty values are dropped, so only settings the destination
                // actually specifies are compared, in SettingNames order.
                if (attributes.TryGetValue(settingName, out setting) && !string.IsNullOrEmpty(setting.GetValue<string>()))
                {
                    settings.Add(setting);
                }
            }
            return settings;
        }

        public ApplicationPoolProvider()
        {
        }
    }
}
