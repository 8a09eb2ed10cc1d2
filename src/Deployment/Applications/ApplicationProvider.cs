/*
 * Adapts an application rule handler to an application-pool configuration map, which is built once
 * from ApplicationPath and Context on first use and then shared by every override. Pool name
 * lookups, application creation and removal all go through that map's closest-pool data and its
 * parent path.
 */
using System;
using ct;
using Deployment.Session;
using pr;
using SettingsCollections;
using zl;

namespace Deployment.Applications
{
    class ApplicationProvider : RuleApplicationHandler
    {
        private const string ManagedRuntimeVersion = "managedRuntimeVersion";

        /// <summary>
        /// Cached map. It stays null until the configMap getter first runs.
        /// </summary>
        private AppPoolManager _configMap;

        /// <inheritdoc/>
        public ApplicationProvider(SettingsCollection settings,
            string applicationUri,            
            DeploymentContext context) :
            base(settings, applicationUri, context)
        {
        }

        private AppPoolManager configMap
        {
            get
            {
                // The map is built on first access and reused afterwards. ApplicationPath or
                // Context changes made after that first access are not picked up.
                if (_configMap == null)
                {
                    _configMap = AppPoolManager.GetConfigurationMap(ApplicationPath, Context);
                }
                return _configMap;
            }
        }


        /// <inheritdoc/>
        protected override string GetClosestApplicationPoolName(out bool simple)
        {
            // The out flag is taken from the same cached map as the returned name, so the two
            // always describe one lookup.
            simple = configMap.NameIsSimple;
            return configMap.ClosestApplicationPoolName;
        }

        /// <inheritdoc/>
        protected override void CreateApplication()
        {
            ApplicationPoolCommitItem.AddApplication(configMap.ParentPath, Context, Provider);
        }
        /// <inheritdoc/>
        protected override void DeleteApplication()
        {
            // never ever delete the default virtual application of a site
            if (configMap.LastSegment != "/")
            {
                // Removal targets the map's parent path, the same path CreateApplication adds
                // under.
                ApplicationPoolCommitItem.RemoveApplication(configMap.ParentPath, Context, Provider);
            }
        }

        /// <inheritdoc/>
        protected override string GetAppPoolSettingFromApplication(string appPoolProperty)
        {
            // Only managedRuntimeVersion is forwarded, compared case-insensitively. For example,
            // "ManagedRuntimeVersion" is looked up on the closest pool, while any other property
            // returns an empty string.
            if (StringComparer.OrdinalIgnoreCase.Equals(appPoolProperty, ManagedRuntimeVersion))
            {
                return configMap.GetClosestApplicationPoolProperty(appPoolProperty);
            }
            return string.Empty;
        }
    }
}
