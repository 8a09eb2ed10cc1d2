/*
 * Adjusts a web server configuration sync so that settings survive a move between platforms,
 * mainly from a 32-bit source to a 64-bit destination running IIS 7 or newer. It adds bitness and
 * runtime-version preconditions and switches application pools to 32-bit or classic mode.
 * SyncSource, Update, AddChild, CompareAttribute and Delete first build a CrossPlatformContext
 * once per rule instance. They then record application pools, global module images, script map and
 * filter locations and native modules in its BitData, or compare preconditions leniently. PostSync
 * then opens the destination's applicationHost configuration and, in a fixed order, rewrites ISAPI
 * filter, handler and native module preconditions, marks ASP.NET versions on recorded pools, and
 * finally writes the pool settings. All of this state lives in the shared context, so PostSync
 * only acts on what the earlier callbacks gathered.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using App.Attributes;
using App.IisVersions;
using App.SystemInfoCache;
using ComMetadata;
using Deployment.Resources;
using en;
using fy;
using fz;
using gv;
using hm;
using Interop.ConfigManagement;
using kc;
using Microsoft.Web.Deployment.CrossPlatformRuleHandler;
using ml;
using nb;
using nl;
using Interop.MetadataAccess;
using States;
using SyncEngine;
using TargetAttributes;
using Values;
using XmlUtilities;

namespace CrossPlatformRules
{
    [EnumTarget]
    internal partial class CrossPlatformRuleProvider : SyncRule
    {
        /// <summary>
        /// Defaults to true, and Initialize clears it when the settings contain
        /// doNotUpdateAllApplicationPools. When true, SyncSource records every application pool key
        /// it sees on the source, and PostSync visits the handlers of every location. When false,
        /// only pools whose keys are updated or added on the destination are recorded, and only
        /// locations with recorded script maps are visited.
        /// </summary>
        private bool updateAllApplicationPools = true;
        protected bool UpdateAllApplicationPools
        {
            get { return updateAllApplicationPools; }
            set { updateAllApplicationPools = value; }
        }
        public override bool IsEnabled
        {
            get { return true; }
        }
        public override string ProviderName
        {
            get { return "CrossPlatformRule"; }
        }
        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleCrossPlatform; }
        }
        public override string Description2
        {
            get { return StringResources.DescriptionRuleCrossPlatform; }
        }
        /// <summary>
        /// Walks the direct children of the rule's settings element. The only accepted content
        /// element is doNotUpdateAllApplicationPools, and its presence alone, not its value, turns
        /// the flag off.
        /// </summary>
        public override void Initialize(XPathNavigator settingsNav, string baseRuleDir)
        {
            bool moveToFirstChild = settingsNav.MoveToFirstChild();
            while (moveToFirstChild)
            {
                if (settingsNav.LocalName == "doNotUpdateAllApplicationPools")
                {
                    UpdateAllApplicationPools = false;
                }
                else if (XmlHelper.IsContentNode(settingsNav))
                {
                    // Any other content child makes the settings invalid; nodes that XmlHelper
                    // does not treat as content are passed over.
                    throw new ConfigFormatException(settingsNav,
                        baseRuleDir,
                        StringResources.UnexpectedObject,
                        settingsNav.LocalName);
                }
                moveToFirstChild = settingsNav.MoveToNext();
            }
        }

        /// <summary>
        /// Returns the per-sync CrossPlatformData kept in the context state, creating it on first
        /// use. It stays null, which disables the rule's work, when the destination object is
        /// virtual or the destination system info fails the IIS 7 or newer check.
        /// </summary>
        private static CrossPlatformData GetCrossPlatformData(SyncContext traceContext)
        {
            CrossPlatformData data = (CrossPlatformData)traceContext.GetState("CrossPlatformData");
            if (data == null && !traceContext.DestinationObject.IsVirtual)
            {
                // The source system info is loaded here, but its result is not used; only the
                // destination result decides.
                SystemInfoCache2.GetOrLoadSystemInfo(traceContext, ToggleState.Source);
                if (IisVersionChecks.CheckIis7OrNewer(SystemInfoCache2.GetOrLoadSystemInfo(traceContext, ToggleState.Destination)))
                {
                    data = new CrossPlatformData();
                    // Storing it in the context state lets later calls that use this context get
                    // the same data object.
                    traceContext.SetState("CrossPlatformData", data);
                }
            }
            return data;
        }

        // if this API returns null caller should just return
        private static CrossPlatformContext PrepareContext(SyncContext traceContext)
        {
            // Builds the context from the source and destination system info plus the shared data;
            // any missing piece yields null.
            OperatingSystemInfo srcContext = SystemInfoCache2.GetOrLoadSystemInfo(traceContext, ToggleState.Source);
            OperatingSystemInfo destContext = SystemInfoCache2.GetOrLoadSystemInfo(traceContext, ToggleState.Destination);
            CrossPlatformData data = GetCrossPlatformData(traceContext);

            if (srcContext == null || destContext == null || data == null)
            {
                return null;
            }

            // Is32to64 is true only when the source does not report 64-bit and the destination
            // does. The pairs 64 to 64, 32 to 32 and 64 to 32 all leave it false, which turns off
            // most of the bitness changes below.
            bool is32to64 = false;
            if (!srcContext.Is64Bit() && destContext.Is64Bit()) // src is 32, dest is 64
            {
                is32to64 = true;
            }

            CrossPlatformContext bitContext = new CrossPlatformContext(data, srcContext, destContext, is32to64);

            return bitContext;
        }

        // Prepare work for all entry points to this rule
        private bool PrepareContextForProcessing(SyncContext traceContext)
        {
            // The result is cached in the crossPlatformContext field, so it is built once per rule
            // instance; while preparation keeps failing, each callback retries it.
            if (crossPlatformContext == null)
            { 
                // No contextual data, calculate and cache it
                crossPlatformContext = PrepareContext(traceContext);
            }

            // Every callback except Initialize and SyncDestination returns early on false, so none
            // of the private helpers runs with a null context.
            if (crossPlatformContext == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gathers data from source items before anything is written to the destination.
        /// </summary>
        public override void SyncSource(SyncContext traceContext, SyncItem sourceObject, ref bool continueProcessing)
        {
            // Only metaKey, metaProperty and add elements with a parent are considered; everything
            // else returns before the context is built.
            if (!IsObjectImportant(sourceObject))
            {
                return;
            }

            // Prepare contextual data that is used in subsequent calls to the same rule instance
            if (!PrepareContextForProcessing(traceContext))
            {
                return;
            }

            // In the default mode each source application pool key is recorded here. With the flag
            // off, this happens instead on the destination, in Update and AddChild.
            if (UpdateAllApplicationPools && sourceObject.Name == "metaKey")
            {
                SetAppPoolPath(sourceObject);
            }

            // Record the images of the source's global modules
            if (sourceObject.Name == "add" &&
                sourceObject.Parent != null &&
                sourceObject.Parent.Name.Equals("globalModules", StringComparison.Ordinal))
            {
                // Source global modules fill this map first, using a case-sensitive ordinal
                // comparer. getGlobalModules only reads the destination's list while the map is
                // null, so once the source has reported any global module, PostSync judges native
                // modules by the source images. Dictionary.Add throws if two source modules share
                // a name.
                if (crossPlatformContext.BitData.GlobalModules == null)
                {
                    crossPlatformContext.BitData.GlobalModules = new Dictionary<string, CrossPlatformPathInfo>(StringComparer.Ordinal);
                }
                ConfigAttribute nameAttribute;
                ConfigAttribute imageAttribute;
                // Modules lacking either a name or an image attribute are skipped.
                if (sourceObject.Attributes.TryGetValue("name", out nameAttribute) &&
                    sourceObject.Attributes.TryGetValue("image", out imageAttribute))
                {
                    crossPlatformContext.BitData.GlobalModules.Add(
                        nameAttribute.GetValue<string>(),
                        new CrossPlatformPathInfo(crossPlatformContext, imageAttribute.GetValue<string>()));
                }
            }

            // Runs for every important source item; RecordSourceAppPool does its own filtering for
            // pool entries.
            RecordSourceAppPool(sourceObject);
		}

        /// <summary>
        /// Acts only on items named machineConfig64 or rootWebConfig64. It clears
        /// continueProcessing when either side is known to be not 64-bit. A side whose system info
        /// cannot be loaded does not block them.
        /// </summary>
        public override void SyncDestination(SyncContext traceContext, SyncItem destObject, ref bool continueProcessing)
        {
            if (destObject.Name != "machineConfig64" &&
                destObject.Name != "rootWebConfig64")
            {
                return;
            }

            OperatingSystemInfo srcContext = SystemInfoCache2.GetOrLoadSystemInfo(traceContext, ToggleState.Source);
            if (srcContext != null && !srcContext.Is64Bit())
            {
                continueProcessing = false;
                return;
            }
            OperatingSystemInfo destContext = SystemInfoCache2.GetOrLoadSystemInfo(traceContext, ToggleState.Destination);
            if (destContext != null && !destContext.Is64Bit())
            {
                continueProcessing = false;
            }
        }

         
		/// <summary>
		/// Runs when a source item changes an existing destination item.
		/// </summary>
		public override void Update(SyncContext traceContext, SyncItem sourceObject, ref SyncItem destObject, ref bool continueProcessing)
		{
            if (!IsObjectImportant(sourceObject))
            {
                return;
            }

            // Prepare contextual data that is used in subsequent calls to the same rule instance
            if (!PrepareContextForProcessing(traceContext))
            {
                return;
            }           

            // A changed metaProperty is recorded by the destination property's name, using the
            // location of the source item's parent.
            if (destObject.Name == "metaProperty")
            {
                transformAppHostUpdatedCNPV(destObject, sourceObject);
            }

            // With the flag off, only pools whose keys are actually updated on the destination are
            // recorded.
            if (!UpdateAllApplicationPools && destObject.Name == "metaKey")
            {
                SetAppPoolPath(destObject);
            }
            
            // May replace destObject, through the ref argument, with a copy that carries a new
            // preCondition.
            MarkAppPoolsForUpdate(traceContext, ref destObject);
		}

        /// <summary>
        /// Returning 0 reports the two values as matching in place of the engine's string
        /// comparison. Every other path hands stringCompareResult back unchanged.
        /// </summary>
        public override int CompareAttribute(SyncContext traceContext, SyncItem sourceObject, ConfigAttribute sourceAttribute, SyncItem destObject, ConfigAttribute destAttribute, int stringCompareResult)
        {
            if (!IsObjectImportant(sourceObject))
            {
                return stringCompareResult;
            }

            // Prepare contextual data that is used in subsequent calls to the same rule instance
            if (!PrepareContextForProcessing(traceContext))
            {
                return stringCompareResult;
            }

            // Only 32-bit to 64-bit syncs are adjusted
            if (!crossPlatformContext.Is32to64)
            {
                return stringCompareResult;
            }

            // A destination pool with enable32BitAppOnWin64 false is treated as matching a source
            // value of true.
            if (destAttribute.Name.Equals("enable32BitAppOnWin64") &&
                 sourceAttribute.Name.Equals("enable32BitAppOnWin64") &&
                 destAttribute.GetValue<string>().Equals("false") &&
                 sourceAttribute.GetValue<string>().Equals("true"))
            {
                return 0;
            }

            // Compare preConditions
            if (destAttribute.Name.Equals("preCondition") && sourceAttribute.Name.Equals("preCondition"))
            {
                // Only the preConditions of module and handler entries are compared component by
                // component.
                if (destObject.Parent.Name.Equals("globalModules") ||
                    destObject.Parent.Name.Equals("modules") ||
                    destObject.Parent.Name.Equals("handlers"))
                {
                    // The first array holds the destination's components and the second the
                    // source's. Example: destination integratedMode against source
                    // integratedMode,bitness32 gives 0, because bitness32 is skipped in the second
                    // loop. Destination integratedMode,bitness64 against source integratedMode
                    // keeps the string result.
                    string[] sourcePreConditions = destAttribute.GetValue<string>().Split(',');
                    string[] destPreConditions = sourceAttribute.GetValue<string>().Split(',');

                    // Each destination component must appear among the source components, compared
                    // as a whole value and ignoring case.
                    foreach (string sourcePreCondition in sourcePreConditions)
                    {
                        if (FindComponent(destPreConditions, sourcePreCondition, true) == -1)
                        {
                            return stringCompareResult;
                        }
                    }

                    // A bitness32 condition is ignored in this direction
                    foreach (string destPreCondition in destPreConditions)
                    {
                        // Each source component other than bitness32 must appear among the
                        // destination components.
                        if (destPreCondition.Equals("bitness32", StringComparison.OrdinalIgnoreCase))
                        {
                            continue ;
                        }

                        if (FindComponent(sourcePreConditions, destPreCondition, true) == -1)
                        {
                            return stringCompareResult;
                        }
                    }
                    return 0;
                }
            }

            return stringCompareResult;
        }

        /// <summary>
        /// Keeps the 32-bit application flag of a metabase property from being removed in a 32-bit
        /// to 64-bit sync.
        /// </summary>
        public override void Delete(SyncContext traceContext, SyncItem sourceObject, SyncItem destObject, ref bool continueProcessing)
        {
            // Nothing is done while the context reports IsDeleting.
            if (traceContext.IsDeleting)
            {
                return;
            }
            if (!sourceObject.Name.Equals("metaProperty", StringComparison.Ordinal))
            {
                return;
            }

            // Only a metabase property whose key is Enable32BitAppOnWin64, compared ignoring case,
            // is considered.
            if (!sourceObject.KeyAttribute.GetValue<string>().Equals("Enable32BitAppOnWin64", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (!PrepareContextForProcessing(traceContext))
            {
                return;
            }

            if (!crossPlatformContext.Is32to64)
            {
                return;
            }

            // Clearing continueProcessing stops the delete of this property from going on.
            continueProcessing = false;
        }

        /// <summary>
        /// Mirrors Update for added items. Here the destination item itself is checked for
        /// importance, and a metaProperty is recorded against the source item's own location rather
        /// than its parent's.
        /// </summary>
        public override void AddChild(SyncContext traceContext, SyncItem sourceParentObject, ref SyncItem destParentObject, ref bool continueProcessing)
        {
            if (!IsObjectImportant(destParentObject))
            {
                return;
            }

            // Prepare contextual data that is used in subsequent calls to the same rule instance
            if (!PrepareContextForProcessing(traceContext))
            {
                return;
            }

            if (destParentObject.Name == "metaProperty")
            {
                transformAppHostCNPV(destParentObject, sourceParentObject);
            }

            if (!UpdateAllApplicationPools && destParentObject.Name == "metaKey")
            {
                SetAppPoolPath(destParentObject);
            }

            MarkAppPoolsForUpdate(traceContext, ref destParentObject);
        }  

        /// <summary>
        /// Applies everything gathered during the sync to the destination server's configuration.
        /// </summary>
        public override void PostSync(SyncContext traceContext)
        {
            if (!PrepareContextForProcessing(traceContext))
            {
                return;
            }

            // When the destination has no available configuration host, nothing is written.
            ConfigurationHost configurationHost = ConfigurationHost.GetInstance(traceContext.DestinationObject.Context);

            if (configurationHost == null || !configurationHost.IsAvailable)
            {
                return;
            }

            // The order matters: the handler pass marks ASP.NET versions on recorded pools, and
            // UpdateAppPools, which runs last, writes those versions and the 32-bit flag into the
            // pool definitions.
            UpdateIsapiFilters(configurationHost);
            UpdateIsapiMappings(configurationHost);
            UpdateNativeModuleLocations(configurationHost);
            UpdateAppPools(crossPlatformContext, configurationHost);
        }

        /// <summary>
        /// Turns recorded metabase script map paths into location names, then updates handlers.
        /// With no script maps recorded, locationList stays null, and handlers are visited only in
        /// the default mode. In that case their preconditions are not rewritten, but pool versions
        /// are still marked.
        /// </summary>
        private void UpdateIsapiMappings(ConfigurationHost configurationHost)
        {
            Dictionary<string, object> locationList = null;
            
            if (crossPlatformContext.BitData.ScripMapLocations != null)
            {
                locationList = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, object> str in (Dictionary<string, object>)crossPlatformContext.BitData.ScripMapLocations)
                {
                    // Paths that cannot be mapped to a site are dropped, and so is the server
                    // root, which maps to the empty string.
                    string temp = ConvertLocation(str.Key, configurationHost);
                    if (!String.IsNullOrEmpty(temp))
                    {
                        locationList[temp] = null;
                    }
                }
            }

            if (UpdateAllApplicationPools || crossPlatformContext.BitData.ScripMapLocations != null)
            {
                UpdateHandlers(configurationHost, locationList);
            }
        }

        /// <summary>
        /// Name test that lets callbacks skip items this rule never changes: metaKey, metaProperty,
        /// or an add element that has a parent.
        /// </summary>
        private static bool IsObjectImportant(SyncItem item)
        {
            if (item.Name.Equals("metaKey", StringComparison.Ordinal))
            {
                return true;
            }
            if (item.Name.Equals("metaProperty", StringComparison.Ordinal))
            {
                return true;
            }
            if (item.Name.Equals("add", StringComparison.Ordinal) && item.Parent != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only when FilterPath properties were recorded; each metabase location is converted
        /// to a site-based name before the applicationHost pass.
        /// </summary>
        private void UpdateIsapiFilters(ConfigurationHost configurationHost)
        {
            Dictionary<string, object> locationList = null;

            if (crossPlatformContext.BitData.FilterPathLocations != null)
            {
                locationList = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, object> str in (Dictionary<string, object>)crossPlatformContext.BitData.FilterPathLocations)
                {
                    string temp = ConvertLocation(str.Key, configurationHost);
                    if (!String.IsNullOrEmpty(temp))
                    {
                        locationList[temp] = null;
                    }
                }
                UpdateIsapiFilters(configurationHost, locationList);
            }
        }

        /// <summary>
        /// Opens the applicationHost document once and visits only locations whose names are in
        /// locationList, ignoring case. In each such location it updates the first
        /// system.webServer/isapiFilters section.
        /// </summary>
        private void UpdateIsapiFilters(ConfigurationHost configurationHost, Dictionary<string, object> locationList)
        {
            ConfigurationDocument document = configurationHost.OpenDocument("MACHINE/WEBROOT/APPHOST");
            try
            {
                for (int i = 0; i < document.Locations.Count; i++)
                {
                    IConfigManager location = document.Locations[i];
                    object value;
                    if (locationList.TryGetValue(location.Name, out value))
                    {
                        for (int j = 0; j < location.Count; j++)
                        {
                            ConfigurationElement2 section = location[j];
                            if (section.NodeName.Equals("system.webServer/isapiFilters"))
                            {
                                UpdateIsapiFilters(section);
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                // The document is released in finally so the COM object is freed even if an update
                // throws.
                aag.ComObjects.Release(document);
            }
        }

        /// <summary>
        /// Prunes NativeModules in place. An entry is dropped when its name matches a global module
        /// whose image cannot take an automatic bitness precondition; then empty sections and empty
        /// locations are dropped. Entries with no matching global module are kept. Removals are
        /// collected and applied after each loop, because changing a List during foreach throws.
        /// </summary>
        private void UpdateNativeModules()
        {
            List<LocationSectionEntries> locationToRemove = new List<LocationSectionEntries>();
            foreach (LocationSectionEntries entryLocationSet in crossPlatformContext.BitData.NativeModules)
            {
                List<SectionEntries> sectionToRemove = new List<SectionEntries>();
                foreach (SectionEntries sectionEntrySet in entryLocationSet.SectionEntriesList)
                {
                    List<NativeModule> entryToRemove = new List<NativeModule>();
                    foreach (NativeModule node in sectionEntrySet.EntriesList)
                    {
                        // Use the global module list as a fallback
                        CrossPlatformPathInfo info;
                        // GlobalModules is not null here because UpdateNativeModuleLocations calls
                        // getGlobalModules first.
                        if (crossPlatformContext.BitData.GlobalModules.TryGetValue(node.LookUpName, out info) && !info.CanAutoPreconditionBitness)
                        {
                            entryToRemove.Add(node);
                        }
                    }

                    foreach (NativeModule node in entryToRemove)
                    {
                        sectionEntrySet.EntriesList.Remove(node);
                    }

                    // If the section is empty then remove it
                    if (sectionEntrySet.EntriesList.Count == 0)
                    {
                        sectionToRemove.Add(sectionEntrySet);
                    }
                }

                // Remove all empty sections
                foreach (SectionEntries node in sectionToRemove)
                {
                    entryLocationSet.SectionEntriesList.Remove(node);
                }

                // If the location is empty then remove it.
                if (entryLocationSet.SectionEntriesList.Count == 0)
                {
                    locationToRemove.Add(entryLocationSet);
                }
            }

            foreach (LocationSectionEntries item in locationToRemove)
            {
                crossPlatformContext.BitData.NativeModules.Remove(item);
            }
        }

        /// <summary>
        /// Rewrites the preconditions of recorded native modules and handlers in the destination
        /// applicationHost file. It returns early when nothing was recorded, and again when pruning
        /// removes everything, so the document is opened only when there is work.
        /// </summary>
        private void UpdateNativeModuleLocations(ConfigurationHost configurationHost)
        {
            if (crossPlatformContext.BitData.NativeModules.Count == 0) return;

            getGlobalModules(configurationHost);

            UpdateNativeModules();

            if (crossPlatformContext.BitData.NativeModules.Count == 0) return;
            ConfigurationDocument document = configurationHost.OpenDocument("MACHINE/WEBROOT/APPHOST");
            try
            {
                for (int i = 0; i < document.Locations.Count; i++)
                {
                    IConfigManager element = document.Locations[i];
                    foreach (LocationSectionEntries item in crossPlatformContext.BitData.NativeModules)
                    {
                        // Location names are matched ignoring case, and one location can match
                        // several recorded entries.
                        if (item.LocationName.Equals(element.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            UpdateIsapiMappings(element, item);
                        }
                    }
                }
            }
            finally
            {
                aag.ComObjects.Release(document);
            }
        }
        
        /// <summary>
        /// Matches each section under a location to the recorded sections by node name, ignoring
        /// case.
        /// </summary>
        private static void UpdateIsapiMappings(IConfigManager locationElement, LocationSectionEntries locEntry)
        {
            for (int i = 0; i < locationElement.Count; i++)
            {
                ConfigurationElement2 node = locationElement[i];
                foreach (SectionEntries item in locEntry.SectionEntriesList)
                {
                    // Child elements of location elements
                    if (item.Name.Equals(node.NodeName, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateIsapiMappings(node, item);
                    }
                }
            }
        }

        /// <summary>
        /// Adds bitness32 to the preCondition of listed entries that have no bitness
        /// </summary>
        private static void UpdateIsapiMappings(ConfigurationElement2 node, SectionEntries item)
        {             
            // Child elements of sections
            for (int i = 0; i < node.OwnerNode.Count; i++)
            {
                // Each element of the section has its name property compared, ignoring case, with
                // the recorded entries.
                ConfigurationElement2 locationsSelectNode = node.OwnerNode[i];
                IComMetadata name = locationsSelectNode.GetPropertyByName("name");

                foreach (NativeModule nodeName in item.EntriesList)
                {
                    if (nodeName.Name.Equals(name.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        IComMetadata precondition = locationsSelectNode.GetPropertyByName("preCondition");
                        // An element whose preCondition already has a component starting with
                        // bitness is left alone. Example: integratedMode becomes
                        // integratedMode,bitness32, and an empty preCondition becomes bitness32.
                        if (FindComponent(precondition.Value.ToString().Split(','), "bitness", false) == -1)
                        {
                            if (String.IsNullOrEmpty(precondition.Kind))
                            {
                                precondition.Value = "bitness32";
                            }
                            else
                            {
                                precondition.Value += ",bitness32";
                            }
                            // Stops at the first recorded entry that led to an update for this
                            // element.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the applicationHost document and visits the first system.webServer/handlers
        /// section of each location. A location is visited in the default mode, or when its name is
        /// in locationList. Only listed locations get forceUpdateNode true.
        /// </summary>
        private void UpdateHandlers(ConfigurationHost configurationHost, Dictionary<string, object> locationList)
        {
            ConfigurationDocument document = configurationHost.OpenDocument("MACHINE/WEBROOT/APPHOST");
            try
            {
                object value;
                bool isMarked = false;
                for (int i = 0; i < document.Locations.Count; i++)
                {
                    IConfigManager location = document.Locations[i];
                    // isMarked is set for each location, so only listed locations are handled
                    // with forceUpdateNode true.
                    isMarked = locationList != null && locationList.TryGetValue(location.Name, out value);
                    if (UpdateAllApplicationPools || isMarked)
                    {
                        for (int j = 0; j < location.Count; j++)
                        {
                            ConfigurationElement2 section = location[j];
                            if (section.NodeName.Equals("system.webServer/handlers"))
                            {
                                UpdateHandlers(configurationHost, section, location.Name, isMarked);
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                aag.ComObjects.Release(document);
            }
        }
        
        /// <summary>
        /// CurrentPoolHasBeenMarked is reset for each handlers section, so at most one pool is
        /// marked per location.
        /// </summary>
        private void UpdateHandlers(ConfigurationHost configurationHost, ConfigurationElement2 root, string updatedVirtualPath, bool forceUpdateNode)
        {
            crossPlatformContext.CurrentPoolHasBeenMarked = false;
            for (int i = 0; i < root.OwnerNode.Count; i++)
            {
                ConfigurationElement2 node = root.OwnerNode[i];
                if (node.NodeName == "add")
                {
                    IComMetadata scriptProcessor = node.GetPropertyByName("scriptProcessor");
                    IComMetadata modules = node.GetPropertyByName("modules");
                    // Only add entries that have a scriptProcessor and use IsapiModule are
                    // adjusted; the scriptProcessor value is the path that gets classified.
                    if (!String.IsNullOrEmpty(scriptProcessor.Kind) && modules.Kind.Equals("IsapiModule", StringComparison.OrdinalIgnoreCase))
                    {
                        IComMetadata precondition = node.GetPropertyByName("preCondition");
                        ApplyAspNetVersionHandlerPrecondition(configurationHost, scriptProcessor.Kind, precondition, updatedVirtualPath, forceUpdateNode);
                    }
                }
            }
        }

        /// <summary>
        /// For each filter element without a bitness component, adds one. ASP.NET filters get the
        /// bitness derived from their path, when it is known. Other filters get bitness32 in a
        /// 32-bit to 64-bit sync, unless CouldBeWow is true for their path. Example: an empty
        /// preCondition becomes bitness32, and x becomes x,bitness32.
        /// </summary>
        private void UpdateIsapiFilters(ConfigurationElement2 node)
        {
            // Child elements of sections
            for (int i = 0; i < node.OwnerNode.Count; i++)
            {
                ConfigurationElement2 locationsSelectNode = node.OwnerNode[i];
                if (locationsSelectNode.NodeName == "filter")
                {
                    IComMetadata path = locationsSelectNode.GetPropertyByName("path");
                    IComMetadata precondition = locationsSelectNode.GetPropertyByName("preCondition");
                    
                    if (FindComponent(precondition.Kind.Split(','), "bitness", false) == -1)
                    {
                        // The builder holds the old value plus ,bitness and is written back only
                        // in the branches below; otherwise the element keeps its value.
                        StringBuilder sb = new StringBuilder(precondition.Kind);
                        if (!String.IsNullOrEmpty(precondition.Kind))
                        {
                            sb.Append(",");
                        }
                        sb.Append("bitness");

                        CrossPlatformPathInfo path2 = new CrossPlatformPathInfo(crossPlatformContext, path.Kind);

                        if (path2.IsAspNet)
                        {
                            // Only update if the bitness is known
                            if (!String.IsNullOrEmpty(path2.Bitness))
                            {
                                sb.Append(path2.Bitness);
                                precondition.Value = sb.ToString();
                            }
                        }
                        else if (crossPlatformContext.Is32to64 && !path2.CouldBeWow)
                        {
                            sb.Append("32");
                            precondition.Value = sb.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the first component that equals valueToFind when isFullMatch is
        /// set, or that starts with it otherwise, ignoring case; returns -1 when none does.
        /// Example: the components classicMode and bitness64 searched for the prefix bitness give
        /// 1.
        /// </summary>
        private static int FindComponent(string[] arrayToLookIn, string valueToFind, bool isFullMatch)
        {
            int i = 0;
            foreach (string str in arrayToLookIn)
            {
                // Use a case insensitive check since preCondition inputs can not differ by case
                if (isFullMatch && str.Equals(valueToFind, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                else if (isFullMatch == false && str.StartsWith(valueToFind, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Update handler entries to match required aspnet version and bitness
        /// </summary>
        private void ApplyAspNetVersionHandlerPrecondition(ConfigurationHost configurationHost, string path, IComMetadata precondition, string updatedVirtualPath, bool forceUpdateNode)
        {
            // The split and the raw value both come from preCondition.Kind and serve both branches
            // below.
            string[] components = precondition.Kind.Split(',');
            string currentValue = precondition.Kind;
            CrossPlatformPathInfo pathInfo = new CrossPlatformPathInfo(crossPlatformContext, path);
            // ASP.NET handlers get a full precondition: a pipeline mode, a bitness and a runtime
            // version.
            if (pathInfo.IsAspNet)
            {
                bool updateClassicMode = false;
                string locationAspNetVersion = null;
                StringBuilder sb = new StringBuilder();
                // Example: an empty value with Bitness B and AspNetVersion V becomes
                // classicMode,bitnessB,runtimeVersionV, and V is used to mark the pool.
                if (String.IsNullOrEmpty(currentValue))
                {
                    sb.Append("classicMode");
                    sb.Append(",bitness");
                    sb.Append(pathInfo.Bitness);
                    sb.Append(",runtimeVersion");
                    sb.Append(pathInfo.AspNetVersion);
                    locationAspNetVersion = pathInfo.AspNetVersion;
                }
                else
                {
                    sb.Append(currentValue);
                    // An existing value keeps its components and only gains the missing ones, in
                    // the order mode, bitness, runtime version.
                    int classicComponentIndex = FindComponent(components, "classicMode", true);
                    // If neither classicMode or integratedMode appears in the preCondition then add classicMode
                    if (classicComponentIndex == -1 && FindComponent(components, "integratedMode", true) == -1)
                    {
                        sb.Append(",classicMode");
                        updateClassicMode = true;
                    }
                    // A pool version is set only when the handler runs in classic mode, either
                    // already or because classicMode was just added. A value holding
                    // integratedMode alone never marks a pool.
                    if (classicComponentIndex != -1) {
                        updateClassicMode = true;
                    }
                    if (FindComponent(components, "bitness", false) == -1)
                    {
                        sb.Append(",bitness");
                        sb.Append(pathInfo.Bitness);
                    }
                    // The prefix includes the v, so runtimeVersionv4.0 counts as present, while a
                    // runtimeVersion component without the v does not.
                    int inputIndex = FindComponent(components, "runtimeVersionv", false);
                    if (inputIndex == -1)
                    {
                        sb.Append(",runtimeVersion");
                        sb.Append(pathInfo.AspNetVersion);
                        if (updateClassicMode == true) {
                            locationAspNetVersion = pathInfo.AspNetVersion;
                        }
                    }
                    else if (updateClassicMode == true) {
                        // The version is cut from the existing component, so runtimeVersionv4.0
                        // yields v4.0.
                        locationAspNetVersion = components[inputIndex].Substring("runtimeVersion".Length);
                    }
                }

                // Without forceUpdateNode the built string is discarded, but the pool version is
                // still marked below.
                if (forceUpdateNode)
                {
                    precondition.Value = sb.ToString();
                }
                if (String.IsNullOrEmpty(locationAspNetVersion))
                {
                    return;
                }
                UpdateVDirsVersion(configurationHost, updatedVirtualPath, locationAspNetVersion);
                return;
            }
            // Non-ASP.NET handlers only get bitness32. This happens only in a forced 32-bit to
            // 64-bit update where CouldBeWow is false for the path. Values that already have a
            // bitness component stay as they are.
            if (crossPlatformContext.Is32to64 && forceUpdateNode && !pathInfo.CouldBeWow) {
                if (string.IsNullOrEmpty(currentValue)){
                    precondition.Value = "bitness32";
                    return;
                }
                if (FindComponent(components, "bitness", false) == -1) {
                    StringBuilder sb = new StringBuilder(currentValue);
                    sb.Append(",bitness32");
                    precondition.Value = sb.ToString();
                }
            }
        }

        /// <summary>
        /// Builds, once per context, a map from site name to a map of application path to pool
        /// name, and reads the default pool from applicationDefaults. Both maps ignore case. If the
        /// sites section is missing, the empty map remains, so the section is not read again.
        /// </summary>
        private void LoadSiteApplications(ConfigurationHost configurationHost)
        {
            if (this.crossPlatformContext.SiteToAppDictionary == null)
            {
                crossPlatformContext.SiteToAppDictionary = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                ConfigurationElement2 sites = configurationHost.AdminManager.GetAdminSection("system.applicationHost/sites", "MACHINE/WEBROOT/APPHOST");
                if (sites == null)
                {
                    return;
                }
                ConfigurationElement2 defaultAppPool = sites.GetElementByName("applicationDefaults");
                crossPlatformContext.GlobalDefaultAppPool = defaultAppPool.GetPropertyByName("applicationPool").Kind;

                for (int i = 0; i < sites.OwnerNode.Count; i++)
                {
                    ConfigurationElement2 site = sites.OwnerNode[i];
                    string siteName = site.Properties["name"].Kind;
                    Dictionary<string, string> appSet = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int j = 0; j < site.OwnerNode.Count; j++)
                    {
                        ConfigurationElement2 app = site.OwnerNode[j];
                        string value = app.Properties["path"].Kind;
                        string appPool = app.Properties["applicationPool"].Kind;
                        appSet.Add(value, appPool);
                    }
                    crossPlatformContext.SiteToAppDictionary.Add(siteName, appSet);
                }
            }
        }
        
        /// <summary>
        /// Reads the destination's global modules, as a case-insensitive map from name to image
        /// info, only when the source supplied none.
        /// </summary>
        private void getGlobalModules(ConfigurationHost configurationHost) {
            
            if (crossPlatformContext.BitData.GlobalModules == null)
            {
                crossPlatformContext.BitData.GlobalModules = new Dictionary<string, CrossPlatformPathInfo>(StringComparer.OrdinalIgnoreCase);

                ConfigurationElement2 modulesSection = configurationHost.AdminManager.GetAdminSection("system.webServer/globalModules", "MACHINE/WEBROOT/APPHOST");
                for (int j = 0; j < modulesSection.OwnerNode.Count; j++)
                {
                    if (modulesSection.OwnerNode[j].NodeName == "add")
                    {
                        IComMetadata nameValue = null;
                        IComMetadata imageValue = null;
                        nameValue = modulesSection.OwnerNode[j].GetPropertyByName("name");
                        imageValue = modulesSection.OwnerNode[j].GetPropertyByName("image");

                        // Entries missing either property are skipped.
                        if (nameValue != null && imageValue != null) {
                            crossPlatformContext.BitData.GlobalModules.Add(
                                    nameValue.Value.ToString(),
                                    new CrossPlatformPathInfo(crossPlatformContext, imageValue.Value.ToString()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the pool that serves virtualPath and marks its ASP.NET version. An empty path
        /// means the server-level location and uses the global default pool. A single segment is a
        /// site name and uses the pool of that site's root application /. A longer path picks the
        /// site's application with the best GetPathMatchScore: for Site/app1/sub, /app1/sub scores
        /// 3, /app1 scores 2 and / scores 1.
        /// </summary>
        private void UpdateVDirsVersion(ConfigurationHost configurationHost, string virtualPath, string aspNetVersion)
        {
            string appPool = null;
            // Once a pool has been marked for the current handlers section, later handlers there
            // do nothing.
            if (crossPlatformContext.CurrentPoolHasBeenMarked)
            {
                return;
            }
            LoadSiteApplications(configurationHost);
            if (String.IsNullOrEmpty(virtualPath))
            {
                appPool = crossPlatformContext.GlobalDefaultAppPool;
            }
            else
            {
                Dictionary<string, string> apps = null;
                string[] pathParts = virtualPath.Split('/');
                if (pathParts.Length < 1)
                {
                    return;
                }
                if (pathParts.Length == 1)
                {
                    if (!(crossPlatformContext.SiteToAppDictionary.TryGetValue(virtualPath, out apps) && apps.TryGetValue("/", out appPool)))
                    {
                        return;
                    }
                }
                else
                {
                    int bestScore = 0;
                    appPool = null;
                    string siteName = pathParts[0];
                    if (!crossPlatformContext.SiteToAppDictionary.TryGetValue(siteName, out apps))
                    {
                        return;
                    }
                    foreach (KeyValuePair<string, string> app in apps)
                    {
                        int score = GetPathMatchScore(app.Key, pathParts);
                        // Only a strictly higher score replaces the pick. Among equal scores, the
                        // first application enumerated wins, and no pool is chosen when every
                        // score is 0.
                        if (score > bestScore)
                        {
                            bestScore = score;
                            appPool = app.Value;
                        }
                    }
                }
            }
            if (!String.IsNullOrEmpty(appPool))
            {
                MarkAppPoolVersion(appPool, aspNetVersion);
            }
        }

        /// <summary>
        /// Stores the version only for a pool that was recorded and still holds the empty string,
        /// which means no version has been chosen yet; the first version marked wins. Pools not
        /// recorded by SetAppPoolPath or RecordSourceAppPool are not touched.
        /// </summary>
        private void MarkAppPoolVersion(string appPool, string aspNetVersion)
        {
            string value = null;
            if (!String.IsNullOrEmpty(aspNetVersion) &&
                crossPlatformContext.BitData.AppPools != null &&
                crossPlatformContext.BitData.AppPools.TryGetValue(appPool, out value) &&
                value != null && value.Length == 0)
            {
                crossPlatformContext.BitData.AppPools[appPool] = aspNetVersion;
                crossPlatformContext.CurrentPoolHasBeenMarked = true;
            }
        }

        /// <summary>
        /// Scores how well an application path fits a split location path whose first part is the
        /// site name. The root path / scores 1, and a path with more parts than the location scores
        /// 0. Otherwise the first equal segment at the same position gives 2 and each further one
        /// adds 1; unequal segments subtract nothing.
        /// </summary>
        private static int GetPathMatchScore(string appPath, string[] pathParts)
        {
            if (appPath == "/")
            {
                return 1;
            }
            string[] appParts = appPath.Split('/');
            int score = 0;
            if (appParts.Length > pathParts.Length)
            {
                return 0;
            }
            // Index 0 is skipped: for the application it is the empty part before the leading
            // slash, and for the location it is the site name.
            for (int i = 1; i < appParts.Length && i < pathParts.Length; i++)
            {
                if (appParts[i].Equals(pathParts[i], StringComparison.OrdinalIgnoreCase))
                {
                    if (score == 0)
                    {
                        score = 2;
                    }
                    else
                    {
                        score++;
                    }
                }
            }
            return score;
        }
         
        /// <summary>
        /// Writes the recorded pool settings into the destination's applicationPools section. Only
        /// pools present both in the section and in the recorded map, ignoring case, are changed.
        /// </summary>
        private static void UpdateAppPools(CrossPlatformContext context, ConfigurationHost wsrv)
        {
            string value = null;
            
            if (context.BitData.AppPools != null)
            {
                ConfigurationElement2 sites = wsrv.AdminManager.GetAdminSection("system.applicationHost/applicationPools", "MACHINE/WEBROOT/APPHOST");
                if (sites == null)
                {
                    return;
                }
                for (int i = 0; i < sites.OwnerNode.Count; i++)
                {
                    ConfigurationElement2 site = sites.OwnerNode[i];
                    string pool = site.Properties["name"].Kind;
                    if (String.IsNullOrEmpty(pool) == false && context.BitData.AppPools.TryGetValue(pool, out value))
                    {
                        // In a 32-bit to 64-bit sync, each recorded pool is allowed to run 32-bit
                        // code.
                        if (context.Is32to64)
                        {
                            site.GetPropertyByName("enable32BitAppOnWin64").Value = "true";
                        }
                        // A pool marked with an ASP.NET version is also switched to the Classic
                        // pipeline with that runtime version. A pool still holding the empty
                        // string keeps its pipeline and version.
                        if (String.IsNullOrEmpty(value) == false)
                        {
                            site.GetPropertyByName("managedPipelineMode").Value = "Classic";
                            site.GetPropertyByName("managedRuntimeVersion").Value = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records a metabase property that is being added, using the source item's location.
        /// </summary>
        private void transformAppHostCNPV(SyncItem destParentObject, SyncItem sourceParentObject)
        {
            SyncAttribute type = new SyncAttribute(destParentObject);

            addApplicationHostOperationScriptMap(sourceParentObject, type);
            addApplicationHostScopedScriptMap(sourceParentObject, type);
        }

        /// <summary>
        /// For an updated property, the location comes from the source item's parent.
        /// </summary>
        private void transformAppHostUpdatedCNPV(SyncItem destObject, SyncItem sourceObject)
        {
            SyncAttribute type = new SyncAttribute(destObject);

            addApplicationHostOperationScriptMap(sourceObject.Parent, type);
            addApplicationHostScopedScriptMap(sourceObject.Parent, type);
        }

        /// <summary>
        /// A ScriptMaps property records the source item's ProviderPath. The dictionary works as a
        /// set, with every value null.
        /// </summary>
        private void addApplicationHostOperationScriptMap(SyncItem source, SyncAttribute type)
        {
            if (type.Name.Equals("ScriptMaps", StringComparison.OrdinalIgnoreCase))
            {
                if (crossPlatformContext.BitData.ScripMapLocations == null)
                {
                    crossPlatformContext.BitData.ScripMapLocations = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                }
                ((Dictionary<string, object>)crossPlatformContext.BitData.ScripMapLocations)[source.ProviderPath] = null;
            }
        }
        
        /// <summary>
        /// A FilterPath property records the location that owns the FILTERS key. Example:
        /// /LM/W3SVC/1/FILTERS/f gives /LM/W3SVC/1, which ConvertLocation later maps to the name of
        /// site 1. /LM/W3SVC/FILTERS/f gives /LM/W3SVC, which maps to the empty string and is then
        /// dropped.
        /// </summary>
        private void addApplicationHostScopedScriptMap(SyncItem source, SyncAttribute type)
        {
            if (type.Name.Equals("FilterPath", StringComparison.OrdinalIgnoreCase))
            {
                if (crossPlatformContext.BitData.FilterPathLocations == null)
                {
                    crossPlatformContext.BitData.FilterPathLocations = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                }
                string[] parentObjectLocationCollection = source.ProviderPath.Split('/');
                StringBuilder locationListElement = new StringBuilder();
                // The path needs at least five parts, with FILTERS second to last; other
                // FilterPath properties are not recorded.
                if (parentObjectLocationCollection.Length >= 5 && parentObjectLocationCollection[parentObjectLocationCollection.Length - 2].Equals("FILTERS", StringComparison.OrdinalIgnoreCase))
                {
                    for (int j = 1; j < parentObjectLocationCollection.Length - 2; j++)
                    {
                        locationListElement.Append("/");
                        locationListElement.Append(parentObjectLocationCollection[j]);
                    }
                    ((Dictionary<string, object>)crossPlatformContext.BitData.FilterPathLocations)[locationListElement.ToString()] = null;
                }
            }
        }

        /// <summary>
        /// Converts a metabase location into a site name based location path
        /// </summary>
        private string ConvertLocation(string location, ConfigurationHost wsrvHelper)
        {
            // The server root maps to the empty string, which the callers then drop just as they
            // drop null.
            if (location.Equals("/LM/W3SVC", StringComparison.OrdinalIgnoreCase))
            {
                return String.Empty;
            }

            // Example: /LM/W3SVC/1/ROOT/app splits into an empty part, LM, W3SVC, 1, ROOT and app.
            // Part 3 is the site id, and the parts after ROOT are joined onto the site name,
            // giving S/app for a site S with id 1; /LM/W3SVC/1/ROOT alone gives S.
            string[] locationSplit = location.Split('/');
            if (locationSplit.Length < 4)
            {
                return null;
            }
            string siteIdKey = locationSplit[3];
            string siteName = null;

            GetSiteTravsersalDictionaryies(wsrvHelper);

            // Unknown site ids, and ids whose site has an empty name, give null.
            if (this.crossPlatformContext.SiteIdLookUp.TryGetValue(siteIdKey, out siteName) == false || String.IsNullOrEmpty(siteName))
            {
                return null;
            }
            StringBuilder locationName = new StringBuilder(siteName);
            for (int i = 5; i < locationSplit.Length; i++)
            {
                locationName.Append("/");
                locationName.Append(locationSplit[i]);
            }
            return locationName.ToString();
        }
        
        /// <summary>
        /// Fills SiteIdLookUp once with a site id to site name map, ignoring case. A missing sites
        /// section leaves it empty, and it is not read again.
        /// </summary>
        private void GetSiteTravsersalDictionaryies(ConfigurationHost wsrvHelper)
        {
            if (crossPlatformContext.SiteIdLookUp != null)
            {
                return;
            }
            crossPlatformContext.SiteIdLookUp = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ConfigurationElement2 section = wsrvHelper.AdminManager.GetAdminSection("system.applicationHost/sites", "MACHINE/WEBROOT/APPHOST");
            if (section == null)
            {
                return;
            }

            for (int i = 0; i < section.OwnerNode.Count; i++)
            {
                ConfigurationElement2 site = section.OwnerNode[i];
                string siteName = site.Properties["name"].Kind;
                string siteId = site.Properties["id"].Kind;
                crossPlatformContext.SiteIdLookUp.Add(siteId, siteName);
            }
        }

        /// <summary>
        /// Records the application pool named by a metabase application pool key
        /// </summary>
        private void SetAppPoolPath(SyncItem source)
        {
            // Only keys exactly one level below /LM/W3SVC/APPPOOLS/ count.
            // /LM/W3SVC/APPPOOLS/Pool1 splits into five parts and records Pool1, while deeper keys
            // are ignored.
            if (source.ProviderPath.StartsWith("/LM/W3SVC/APPPOOLS/", StringComparison.OrdinalIgnoreCase))
            {
                string[] appPath = source.ProviderPath.Split('/');
                string name = null;
                if (appPath.Length == 5)
                {
                    name = appPath[4];

                    if (crossPlatformContext.BitData.AppPools == null)
                    {
                        crossPlatformContext.BitData.AppPools = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    }

                    string appPoolName = name;
                    // For an IIS 6 or older source, the metabase name is passed through
                    // AppPoolNameResolver, and its output becomes the recorded name.
                    if (IisVersionChecks.CheckIis6OrOlder(crossPlatformContext.SourceSystemInfo)) {
                        AppPoolNameResolver.Resolve(name, out appPoolName);
                    }
                    // The empty string marks the pool as recorded with no ASP.NET version yet;
                    // MarkAppPoolVersion may fill it in later.
                    crossPlatformContext.BitData.AppPools[appPoolName] = "";
                }
            }
        }

        /// <summary>
        /// Acts on added or updated destination entries in a 32-bit to 64-bit sync. Global modules
        /// get bitness32 at once, while native module and handler entries are recorded for
        /// PostSync. Entries whose preCondition already has a bitness component are skipped.
        /// </summary>
        private void MarkAppPoolsForUpdate(SyncContext traceContext, ref SyncItem destParentObject)
        {
            if (!crossPlatformContext.Is32to64 || !destParentObject.Name.Equals("add", StringComparison.Ordinal) || destParentObject.Parent == null)
            {
                return;
            }
            ConfigAttribute attribute;
            string preCondition = null;

            if (destParentObject.Attributes.TryGetValue("preCondition", out attribute) &&
                !string.IsNullOrEmpty(attribute.GetValue<string>()))
            {
                if (FindComponent(attribute.GetValue<string>().Split(','), "bitness", false) != -1)
                {
                    return ;
                }
                preCondition = attribute.GetValue<string>();
            }

            // A global module whose image cannot take an automatic bitness precondition is left as
            // is; one without an image attribute still gets bitness32.
            if (destParentObject.Parent.Name.Equals("globalModules", StringComparison.Ordinal))
            {
                if (destParentObject.Attributes.TryGetValue("image", out attribute) &&
                    !new CrossPlatformPathInfo(crossPlatformContext, attribute.GetValue<string>()).CanAutoPreconditionBitness)
                {
                    return;
                }

                string newValue = null;
                if (string.IsNullOrEmpty(preCondition))
                {
                    newValue = "bitness32";
                }
                else
                {
                    newValue = preCondition + ",bitness32";
                }

                // The item is replaced rather than edited, which is why the parameter is passed by
                // ref back to Update and AddChild.
                destParentObject = traceContext.WithAttribute(destParentObject, new AttributeData("preCondition", newValue));
            }

            if (destParentObject.Parent.Name.Equals("modules", StringComparison.Ordinal))
            {
                // Module entries with a non-empty type are skipped; only named ones without a type
                // are recorded, by name.
                if (destParentObject.Attributes.TryGetValue("type", out attribute) &&
                    !String.IsNullOrEmpty(attribute.GetValue<string>()))
                {
                    return;
                }
                if (!destParentObject.Attributes.TryGetValue("name", out attribute) ||
                    String.IsNullOrEmpty(attribute.GetValue<string>()))
                {
                    return;
                }
                
                crossPlatformContext.BitData.AddNativeModule(destParentObject, attribute.GetValue<string>(), null);
            }
            
            if (destParentObject.Parent.Name.Equals("handlers", StringComparison.Ordinal))
            {
                // Handlers with a type or a scriptProcessor are skipped here; scriptProcessor
                // handlers are covered by the handler pass in PostSync. Handlers that name modules
                // are recorded by their key and modules value.
                if ((destParentObject.Attributes.TryGetValue("type", out attribute) &&
                    !String.IsNullOrEmpty(attribute.GetValue<string>())) ||
                    (destParentObject.Attributes.TryGetValue("scriptProcessor", out attribute) &&
                    !String.IsNullOrEmpty(attribute.GetValue<string>())))
                {
                    return;
                }
                if (!destParentObject.Attributes.TryGetValue("modules", out attribute) ||
                    String.IsNullOrEmpty(attribute.GetValue<string>()))
                {
                    return;
                }
                
                crossPlatformContext.BitData.AddNativeModule(destParentObject, destParentObject.KeyAttribute.GetValue<string>(), attribute.GetValue<string>());
            }
        }

        /// <summary>
        /// In a 32-bit to 64-bit sync, records each source pool found under applicationPools or
        /// appPoolConfig by its key value, with the empty string meaning no version yet. This
        /// happens whatever UpdateAllApplicationPools is set to.
        /// </summary>
        private void RecordSourceAppPool(SyncItem sourceObject)
        {
            if (!crossPlatformContext.Is32to64 || !sourceObject.Name.Equals("add", StringComparison.Ordinal) || sourceObject.Parent == null)
            {
                return;
            }

            if (sourceObject.Parent.Name.Equals("applicationPools", StringComparison.Ordinal) ||
                sourceObject.Parent.Name.Equals("appPoolConfig", StringComparison.Ordinal))
            {
                if (crossPlatformContext.BitData.AppPools == null)
                {
                    crossPlatformContext.BitData.AppPools = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                ValueBase key = sourceObject.KeyAttribute.Value;
                crossPlatformContext.BitData.AppPools[key.RawValue.ToString()] = "";
            }
        }
    }
}
