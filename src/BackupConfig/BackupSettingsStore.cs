/*
 * Reads, caches and writes the backup settings held in the IIS configuration section
 * system.webServer/wdeploy/backup through a shared ServerManager and its Configuration. Settings
 * come back as SessionState objects keyed by site name, with the empty name for the server level.
 * PrimaryText carries the site, IsLocked enabled, Priority numberOfBackups, IsActive
 * continueSyncOnBackupFailure, SecondaryText backupPath and Tags the excluded provider names. A
 * writability map read from the backupSettingsProvider element is consulted before each write or
 * delete. Each commit drops the settings cache so the next read reloads from configuration.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;

using Microsoft.Web.Administration;

using aag;
using an;
using App.TraceHelpers;
using Deployment.Resources;
using Keys;
using mp;
using qb;
using Session;
using vz;
using xj;
using zg;

#endregion

namespace BackupConfig
{
    //***************************************************************************
    // BackupSettingsStore
    //
    // Provides methods to manage Backup Settings on "system.webServer/wdeploy/backup"
    //***************************************************************************
    internal static partial class BackupSettingsStore
    {
        /// <summary>
        /// Guards the cached fields below; GetSettings, Flags, SaveSettings, DeleteSettings,
        /// RemoveExcludedProviders and OnReportRecycling lock on it.
        /// </summary>
        private static object _sharedLock;
        private static ServerManager _serverManager;
        private static Microsoft.Web.Administration.Configuration _configuration;
        /// <summary>
        /// Settings per site name, case-insensitive when built by ReadBackupSettings. The empty key
        /// holds the server-level settings that UpdateExcludeProviderInformation compares against;
        /// set to null after each commit.
        /// </summary>
        private static IDictionary<string, SessionState> _backupSettingsCache;
        /// <summary>
        /// Per setting, true when it may be written or deleted, filled from the attributes of the
        /// backupSettingsProvider element.
        /// </summary>
        private static IDictionary<BackupSettingKey, bool> _backupSettingsProvider;
        /// <summary>
        /// Value of the server-level turnedOn attribute; null until read, false when reading the
        /// section fails.
        /// </summary>
        private static bool? _turnedOn;

        /// <summary>
        /// If Dispose throws, the exception is swallowed so shutdown goes on, and the field keeps
        /// its reference.
        /// </summary>
        private static void CleanOnShutDown(object sender, EventArgs e)
        {
            if (_serverManager != null)
            {
                try
                {
                    _serverManager.Dispose();
                    _serverManager = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns cached settings for siteName or builds and caches them from the site's section;
        /// GetConfiguration reads _backupSettingsCache, so the cache must be set before it runs.
        /// </summary>
        internal static SessionState GetSettings(string siteName)
        {
            lock (_sharedLock)
            {
                if (_backupSettingsCache == null)
                {
                    InitializeConfiguration();
                }

                // Requests to dorvodex.axd read the configuration under an admin read scope.
                if (GetAccessScope())
                {
                    // The impersonation scope ends with the using block, right after the
                    // configuration read.
                    using (IdentityProvider.Impersonate())
                        return GetConfiguration(_backupSettingsCache, siteName);
                }

                return GetConfiguration(_backupSettingsCache, siteName);
            }
        }

        /// <summary>
        /// The null check and initialization run under the lock, but the dictionary is returned
        /// after the lock is released.
        /// </summary>
        internal static IDictionary<BackupSettingKey, bool> Flags
        {
            get
            {
                lock (_sharedLock)
                {
                    if (_backupSettingsProvider == null)
                    {
                        InitializeConfiguration();
                    }
                }

                return _backupSettingsProvider;
            }
        }

        /// <summary>
        /// Reinitializes when OnReportRecycling has cleared the value.
        /// </summary>
        internal static bool TurnedOn
        {
            get
            {
                if (!_turnedOn.HasValue)
                {
                    InitializeConfiguration();
                }

                return (bool)_turnedOn;
            }
        }
        /// <summary>
        /// Compares backupSettings with the stored settings of the same site (PrimaryText) and
        /// writes only differences, committing once. Only enabled, numberOfBackups,
        /// continueSyncOnBackupFailure and excluded providers are written, each through a
        /// writability check that throws. The nested GetSettings call re-enters _sharedLock, which
        /// a C# lock allows on the same thread.
        /// </summary>
        internal static void SaveSettings(SessionState backupSettings)
        {
            lock (_sharedLock)
            {
                SessionState current = GetSettings(backupSettings.PrimaryText);
                ConfigurationSection section = _configuration.GetSection("system.webServer/wdeploy/backup", current.PrimaryText);
                bool changesMade = false;
                if (current.IsLocked != backupSettings.IsLocked)
                {
                    changesMade = true;
                    SetAttribute<bool>(backupSettings.IsLocked, section, BackupSettingKey.Enabled, "enabled");
                }

                // The excluded providers are processed whether or not enabled changed; the return
                // value matters only when nothing changed before it.
                if (!changesMade)
                {
                    changesMade = UpdateExcludeProviderInformation(current, backupSettings, section);
                }
                else
                {
                    UpdateExcludeProviderInformation(current, backupSettings, section);
                }

                if (current.Priority != backupSettings.Priority)
                {
                    changesMade = true;
                    SetAttribute<int>(backupSettings.Priority, section, BackupSettingKey.NumberOfBackups, "numberOfBackups");
                }

                if (current.IsActive != backupSettings.IsActive)
                {
                    changesMade = true;
                    SetAttribute<bool>(backupSettings.IsActive, section, BackupSettingKey.ContinueSyncOnBackupFailure, "continueSyncOnBackupFailure");
                }

                // With no difference nothing is committed and the cache stays valid.
                if (changesMade)
                {
                    try
                    {
                        _serverManager.CommitChanges();
                        // Dropping the cache makes the next GetSettings rebuild it, so committed
                        // values are read back.
                        _backupSettingsCache = null;
                    }
                    catch (COMException ex)
                    {
                        // An already-exists HRESULT is reported with the excluded-provider key
                        // code and message; every other COM error is rethrown unchanged.
                        if (ComErrorHelper.HResultEquals(ex, NativeErrorCode.AlreadyExists))
                        {
                            throw new DeployException(ex, KeyCode.BackupExcludedProviderAlreadyExists, StringResources.BackupExcludedProviderAlreadyExists, StringResources.BackupExcludedProviderAlreadyExists);
                        }

                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the attribute only when Flags holds true for its key. A false flag raises
        /// BackupSettingIsNotWritable naming the attribute; a key absent from Flags raises
        /// BackupSettingInvalid with the key name in the server message and a generic client
        /// message.
        /// </summary>
        private static void SetAttribute<T>(T value, ConfigurationSection section, BackupSettingKey property, string attribute)
        {
            string message;
            bool canBeSet;
            if (Flags.TryGetValue(property, out canBeSet))
            {
                if (canBeSet)
                {
                    section.SetAttributeValue(attribute, value);
                }
                else
                {
                    message = StringFormatter.Format(StringResources.BackupSettingIsNotWritable, new object[] { attribute });
                    throw new DeployException(KeyCode.BackupSettingIsNotWritable, message, message);
                }
            }
            else
            {
                message = StringFormatter.Format(StringResources.BackupSettingAttributeNameIsInvalidServer2, new object[] { property.ToString() });
                throw new DeployException(KeyCode.BackupSettingInvalid, StringResources.BackupSettingAttributeNameIsInvalidClient, message);
            }
        }

        /// <summary>
        /// Removes the site-level values of the three scalar settings and the excludedProviders
        /// element, each only when its Flags entry is true; settings flagged false are left in
        /// place without error. Commits once if anything was removed.
        /// </summary>
        internal static void DeleteSettings(string siteName)
        {
            lock (_sharedLock)
            {
                if (_configuration == null || _backupSettingsProvider == null)
                {
                    InitializeConfiguration();
                }

                ConfigurationSection section = _configuration.GetSection("system.webServer/wdeploy/backup", siteName);
                bool changesMade = false;
                foreach (ConfigurationAttribute attribute in section.Attributes)
                {
                    if (IsEqual(attribute.Name, "enabled"))
                    {
                        // Flags is indexed directly here, so a setting absent from
                        // backupSettingsProvider raises KeyNotFoundException rather than a
                        // DeployException.
                        if (Flags[BackupSettingKey.Enabled])
                        {
                            changesMade = true;
                            attribute.Delete();
                        }
                    }
                    else if (IsEqual(attribute.Name, "numberOfBackups"))
                    {
                        if (Flags[BackupSettingKey.NumberOfBackups])
                        {
                            changesMade = true;
                            attribute.Delete();
                        }
                    }
                    else if (IsEqual(attribute.Name, "continueSyncOnBackupFailure"))
                    {
                        if (Flags[BackupSettingKey.ContinueSyncOnBackupFailure])
                        {
                            changesMade = true;
                            attribute.Delete();
                        }
                    }
                }

                // changesMade is set whenever excludedProviders is writable, even when the site
                // has no entries, so a commit follows.
                if (_backupSettingsProvider[BackupSettingKey.ExcludedProviders])
                {
                    changesMade = true;
                    GetChildConfigurationSection(section).Delete();
                }

                if (changesMade)
                {
                    _serverManager.CommitChanges();
                    _backupSettingsCache = null;
                }
            }
        }

        /// <summary>
        /// Deletes only the site's excludedProviders element; when that setting is not writable the
        /// call returns without change or error.
        /// </summary>
        internal static void RemoveExcludedProviders(string siteName)
        {
            lock (_sharedLock)
            {
                if (_configuration == null || _backupSettingsProvider == null)
                {
                    InitializeConfiguration();
                }

                ConfigurationSection section = _configuration.GetSection("system.webServer/wdeploy/backup", siteName);
                if (_backupSettingsProvider[BackupSettingKey.ExcludedProviders])
                {
                    GetChildConfigurationSection(section).Delete();
                    _serverManager.CommitChanges();
                    _backupSettingsCache = null;
                }
            }
        }

        /// <summary>
        /// Adds to the section's excludedProviders collection the names of update.Tags that pass
        /// the count test below and reports whether any were added. A null or empty list returns
        /// false before the writability check. Names are only added, never removed.
        /// </summary>
        private static bool UpdateExcludeProviderInformation(SessionState commited, SessionState update, ConfigurationSection section)
        {
            bool changesMade = false;
            if (update.Tags == null || update.Tags.Count == 0)
            {
                return changesMade;
            }

            // if change locker is there, the following statement will cause an exception.
            if (!Flags[BackupSettingKey.ExcludedProviders])
            {
                string message = StringFormatter.Format(StringResources.BackupSettingIsNotWritable, new object[] { "excludedProviders" });
                throw new DeployException(KeyCode.BackupSettingIsNotWritable, message, message);
            }

            List<string> changedExcludedProviders = new List<string>();

            // even though the same provider names are expected to show, we consider the worst case, each provider can only count onece
            SessionState defaultConfiguration = _backupSettingsCache[String.Empty];
            // For each name, counts its case-insensitive occurrences in the server-level list
            // (sameInCommitted) and in the site's stored list (sameInUpdate), keeping it only when
            // the counts are equal. Example: server [a], site [a, b], update [a, b, c]: a is 1 and
            // 1, kept; b is 0 and 1, dropped; c is 0 and 0, kept.
            foreach (string name in update.Tags)
            {
                int sameInCommitted = 0;
                foreach (string providerName in defaultConfiguration.Tags)
                {
                    if (String.Equals(providerName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        ++sameInCommitted;
                    }
                }

                int sameInUpdate = 0;
                foreach (string providerName in commited.Tags)
                {
                    if (String.Equals(providerName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        ++sameInUpdate;
                    }
                }

                if (sameInUpdate == sameInCommitted)
                {
                    changedExcludedProviders.Add(name);
                }
            }

            if (changedExcludedProviders.Count > 0)
            {
                // New elements carry only the name attribute and stay in memory until SaveSettings
                // commits.
                ConfigurationElement providerElement = GetChildConfigurationSection(section);
                ConfigurationElementCollection collection = providerElement.GetCollection();
                changesMade = true;
                foreach (string item in changedExcludedProviders)
                {
                    ConfigurationElement element = providerElement.GetCollection().CreateElement();
                    element.SetAttributeValue("name", item);
                    collection.Add(element);
                }
            }

            return changesMade;
        }

        /// <summary>
        /// Returns the first child whose schema name is excludedProviders, ignoring case, or null
        /// when there is none.
        /// </summary>
        private static ConfigurationElement GetChildConfigurationSection(ConfigurationSection section)
        {
            ConfigurationElement result =  null;
            foreach (ConfigurationElement child in section.ChildElements)
            {
                if (child.Schema.Name.Equals("excludedProviders", StringComparison.OrdinalIgnoreCase))
                {
                    result = child;
                    break;
                }
            }

            // don't expect section not defined
            return result;
        }

        /// <summary>
        /// Builds the writability map from the backupSettingsProvider child of the server-level
        /// section. Any exception, including an invalid value from GetLockValue, is swallowed and
        /// the entries read before it are returned, possibly none. Missing settings then fail later
        /// in SetAttribute or direct Flags lookups.
        /// </summary>
        private static IDictionary<BackupSettingKey, bool> ReadBackupSettingsProvider()
        {
            ConfigurationSection sectionLock = _configuration.GetSection("system.webServer/wdeploy/backup");
            IDictionary<BackupSettingKey, bool> lockItems = new Dictionary<BackupSettingKey, bool>();
            try
            {
                foreach (ConfigurationElement child in sectionLock.ChildElements)
                {
                    if (child.Schema.Name.Equals("backupSettingsProvider", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (ConfigurationAttribute attr in child.Attributes)
                        {
                            ReadLockItem(lockItems, attr);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return lockItems;
        }

        /// <summary>
        /// Matches the attribute name case-insensitively against BackupSettingKey member names, so
        /// an attribute named enabled maps to BackupSettingKey.Enabled. A repeated name overwrites
        /// the earlier value; an unknown name is only traced at verbose level.
        /// </summary>
        private static void ReadLockItem(IDictionary<BackupSettingKey, bool> lockItems, ConfigurationAttribute lockItem)
        {
            string attributeName = lockItem.Name;
            BackupSettingKey backupProperty = BackupSettingKey.Enabled;

            if (IsEqual(backupProperty.ToString(), attributeName))
            {
                lockItems[BackupSettingKey.Enabled] = GetLockValue(lockItem);
            }
            else
            {
                backupProperty = BackupSettingKey.ExcludedProviders;
                if (IsEqual(backupProperty.ToString(), attributeName))
                {
                    lockItems[BackupSettingKey.ExcludedProviders] = GetLockValue(lockItem);
                }
                else
                {
                    backupProperty = BackupSettingKey.NumberOfBackups;
                    if (IsEqual(backupProperty.ToString(), attributeName))
                    {
                        lockItems[BackupSettingKey.NumberOfBackups] = GetLockValue(lockItem);
                    }
                    else
                    {
                        backupProperty = BackupSettingKey.ContinueSyncOnBackupFailure;
                        if (IsEqual(backupProperty.ToString(), attributeName))
                        {
                            lockItems[BackupSettingKey.ContinueSyncOnBackupFailure] = GetLockValue(lockItem);
                        }
                        else
                        {
                            string message = StringFormatter.Format(StringResources.BackupSettingAttributeNameIsInvalidServer2, new object[] { attributeName });
                            TraceHelper.LogWarning(LogLevel.Verbose, message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a boxed bool is accepted; any other value raises BackupSettingInvalid naming the
        /// attribute.
        /// </summary>
        private static bool GetLockValue(ConfigurationAttribute lockitem)
        {
            bool result;
            if (lockitem.Value is bool)
            {
                result = (bool)lockitem.Value;
            }
            else
            {
                throw new DeployException(KeyCode.BackupSettingInvalid, StringResources.BackupSettingContainsInvalidValueClient, StringFormatter.Format(StringResources.BackupSettingAttributeTypeIsInvalid, new object[] { lockitem.Name }));
            }

            return result;
        }

        private static bool IsEqual(string lockitem, string attribute)
        {
            return string.Equals(lockitem, attribute, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads turnedOn from the server-level section, then stores its settings under the empty
        /// site name in a case-insensitive dictionary.
        /// </summary>
        private static Dictionary<string, SessionState> ReadBackupSettings()
        {
            Dictionary<string, SessionState> allSites = new Dictionary<string, SessionState>(StringComparer.OrdinalIgnoreCase);

            ConfigurationSection sectionSettings = BackupSettingsStore._configuration.GetSection("system.webServer/wdeploy/backup");

            SessionState defaultSetting = null;
            try
            {
                foreach (ConfigurationAttribute attr in sectionSettings.Attributes)
                {
                    if (string.Equals(attr.Name, "turnedOn", StringComparison.OrdinalIgnoreCase))
                    {
                        // A non-bool value makes this cast throw; the catch then turns backup off
                        // and uses empty default settings.
                        _turnedOn = (bool)attr.Value;
                    }
                }
            }
            catch (Exception)
            {
                _turnedOn = false;
                defaultSetting = new SessionState();
            }

            // The server-level settings come from the same section; its turnedOn attribute is not
            // a known setting there, so AssertConfigurationAttributeByName only traces it.
            if (defaultSetting == null)
            {
                defaultSetting = ConstructBackupSetting(sectionSettings, string.Empty);
            }

            allSites[defaultSetting.PrimaryText] = defaultSetting;
            return allSites;
        }

        /// <summary>
        /// On a miss, reads the section at the site's path, builds the settings and stores them in
        /// the given dictionary under the site name. A FileNotFoundException from GetSection
        /// becomes SiteNotFound naming the site.
        /// </summary>
        private static SessionState GetConfiguration(IDictionary<string, SessionState> backupSettingsCache, string siteName)
        {
            if (backupSettingsCache.ContainsKey(siteName))
            {
                return backupSettingsCache[siteName];
            }

            SessionState backupSettings;
            try
            {
                backupSettings = ConstructBackupSetting(_configuration.GetSection("system.webServer/wdeploy/backup", siteName), siteName);
            }
            catch (FileNotFoundException ex)
            {
                string message = StringFormatter.Format(StringResources.BackupFailureSiteDoestNotExist, new object[] { siteName });
                throw new DeployException(ex, KeyCode.SiteNotFound, message, message);
            }

            backupSettingsCache[backupSettings.PrimaryText] = backupSettings;
            return backupSettings;
        }

        /// <summary>
        /// Applies each attribute of the section to a new SessionState named after the site, then
        /// fills Tags from excludedProviders.
        /// </summary>
        private static SessionState ConstructBackupSetting(ConfigurationSection section, string siteName)
        {
            SessionState backupSettings = new SessionState();
            backupSettings.PrimaryText = siteName;
            foreach (ConfigurationAttribute attribute in section.Attributes)
            {
                AssertConfigurationAttributeByName(attribute, backupSettings);
            }

            BackupSettingsSchemaValidation(backupSettings, section);
            return backupSettings;
        }

        /// <summary>
        /// Maps one attribute onto the settings with a type check; an invalid value throws through
        /// ThrowOnInvalidProperty, and unknown names are only traced.
        /// </summary>
        private static void AssertConfigurationAttributeByName(ConfigurationAttribute attribute, SessionState settings)
        {
            string name = attribute.Name;
            object value = attribute.Value;
            if (String.Equals(name, "numberOfBackups", StringComparison.OrdinalIgnoreCase))
            {
                // The value arrives as a long; Convert.ToInt32 throws OverflowException above the
                // int range, and a negative result is rejected, so Priority is 0 or more.
                if (value is long)
                {
                    int temp = Convert.ToInt32((long)value);
                    if (temp < 0)
                    {
                        ThrowOnInvalidProperty(settings.PrimaryText, "numberOfBackups");
                    }

                    settings.Priority = temp;
                }
                else
                {
                    ThrowOnInvalidProperty(settings.PrimaryText, "numberOfBackups");
                }
            }
            else if (String.Equals(name, "backupPath", StringComparison.OrdinalIgnoreCase))
            {
                // Both a non-string value and an empty string are rejected.
                string path = value as string;
                if (String.IsNullOrEmpty(path))
                {
                    ThrowOnInvalidProperty(settings.PrimaryText, "backupPath");
                }

                settings.SecondaryText = path;
            }
            else if (String.Equals(name, "continueSyncOnBackupFailure", StringComparison.OrdinalIgnoreCase))
            {
                if (value is bool)
                {
                    settings.IsActive = (bool)value;
                }
                else
                {
                    ThrowOnInvalidProperty(settings.PrimaryText, "continueSyncOnBackupFailure");
                }
            }
            else if (String.Equals(name, "enabled", StringComparison.OrdinalIgnoreCase))
            {
                if (value is bool)
                {
                    settings.IsLocked = (bool)value;
                }
                else
                {
                    ThrowOnInvalidProperty(settings.PrimaryText, "enabled");
                }
            }
            else
            {
                TraceHelper.LogWarning(LogLevel.Verbose, StringFormatter.Format(StringResources.BackupSettingAttributeNameIsInvalidServer, new object[] { name, settings.PrimaryText }));
            }
        }

        /// <summary>
        /// The client message is generic; the server message names the attribute and site.
        /// </summary>
        private static void ThrowOnInvalidProperty(string siteName, string attributeName)
        {
            throw new DeployException(KeyCode.BackupSettingInvalid, StringResources.BackupSettingAttributeNameIsInvalidClient, StringFormatter.Format(StringResources.BackupSettingContainsInvalidValueServer, new object[] { attributeName, siteName }));
        }

        /// <summary>
        /// Collects each excludedProviders entry's name in order, duplicates included; Tags is
        /// always assigned, empty when the element is missing or has no entries.
        /// </summary>
        private static void BackupSettingsSchemaValidation(SessionState backupSettings, ConfigurationSection section)
        {
            List<string> excludedProviders = new List<string>();
            foreach (ConfigurationElement sectionAttribute in section.ChildElements)
            {
                if (sectionAttribute.Schema.Name.Equals("excludedProviders", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (ConfigurationElement item in sectionAttribute.GetCollection())
                    {
                        excludedProviders.Add(item.GetAttribute("name").Value.ToString());
                    }
                }
            }

            backupSettings.Tags = excludedProviders;
            return;
        }

        /// <summary>
        /// Clears cached settings, flags, turnedOn and Configuration so the next access
        /// reinitializes them; the ServerManager itself is kept.
        /// </summary>
        private static void OnReportRecycling(Object sender, EventArgs e)
        {
            lock (_sharedLock)
            {
                _turnedOn = null;
                _backupSettingsCache = null;
                _backupSettingsProvider = null;
                _configuration = null;
            }
        }

        /// <summary>
        /// True only for requests to the dorvodex.axd handler; false outside an HTTP request.
        /// </summary>
        private static bool GetAccessScope()
        {
            if (HttpContext.Current != null && HttpContext.Current.Request != null &&
                string.Equals(HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath, "~/dorvodex.axd", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            
            return false;
        }
    }
}
