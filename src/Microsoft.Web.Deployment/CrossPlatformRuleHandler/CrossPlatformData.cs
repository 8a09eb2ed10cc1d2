using System;
using System.Collections.Generic;
using fy;
using nl;

namespace Microsoft.Web.Deployment.CrossPlatformRuleHandler
{
    /// <summary>
    /// What CrossPlatformRule gathers during one sync for its PostSync pass: the global modules'
    /// images, the application pools to mark (with the runtime version found for each, "" while
    /// none is), the metabase locations holding script maps and filters, and the native module
    /// entries of the modules and handlers sections.
    /// </summary>
    internal class CrossPlatformData
    {
        private readonly List<LocationSectionEntries> _nativeModules = new List<LocationSectionEntries>();

        public Dictionary<string, CrossPlatformPathInfo> GlobalModules { get; set; }

        public Dictionary<string, string> AppPools { get; set; }

        public object ScripMapLocations { get; set; }

        public object FilterPathLocations { get; set; }

        public List<LocationSectionEntries> NativeModules
        {
            get { return _nativeModules; }
        }

        /// <summary>
        /// Records an entry of a modules or handlers section (item) under its location and
        /// section; lookUpName is the global module it uses (its own name when null).
        /// </summary>
        public void AddNativeModule(SyncItem item, string name, string lookUpName)
        {
            string sectionName = null;
            string locationName = null;
            for (SyncItem parent = item.Parent; parent != null; parent = parent.Parent)
            {
                if (sectionName == null && parent.Name == "section")
                {
                    sectionName = parent.KeyAttribute.GetValue<string>();
                }
                else if (parent.Name == "location")
                {
                    locationName = parent.KeyAttribute.GetValue<string>();
                    break;
                }
                else if (parent.Name == "relativeLocation")
                {
                    // Below the site or application the sync starts from.
                    SyncItem root = parent;
                    while (root.Parent != null)
                    {
                        root = root.Parent;
                    }
                    locationName = (root.ProviderPath + "/" + parent.KeyAttribute.GetValue<string>()).Trim('/');
                    break;
                }
            }
            if (sectionName == null || locationName == null)
            {
                return;
            }

            LocationSectionEntries location = _nativeModules.Find(entry => entry.LocationName.Equals(locationName, StringComparison.OrdinalIgnoreCase));
            if (location == null)
            {
                location = new LocationSectionEntries(locationName);
                _nativeModules.Add(location);
            }
            SectionEntries section = location.SectionEntriesList.Find(entry => entry.Name.Equals(sectionName, StringComparison.OrdinalIgnoreCase));
            if (section == null)
            {
                section = new SectionEntries(sectionName);
                location.SectionEntriesList.Add(section);
            }
            section.EntriesList.Add(new NativeModule(name, lookUpName ?? name));
        }
    }
}
