/*
 * Holds the settings one provider supports, both in order and by case-insensitive name. The
 * constructor resolves the provider by name, rejects the reserved names path and linkName, and
 * wraps each supported setting in a ComponentSetting through Add. HasChanges combines a
 * collection-level flag with each setting's IsModified. Clone copies the containers but shares the
 * setting objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ach;
using an;
using Deployment.Resources;
using ip;
using Keys;
using mf;
using yb;
using zg;

namespace SettingsCollections
{
    /// <summary>
    /// Collection of the settings supported by a deployment provider.
    /// </summary>
    public class SettingsCollection : IEnumerable<ComponentSetting>
    {
        private List<ComponentSetting> m_settings;
        /// <summary>
        /// Holds the same ComponentSetting objects as m_settings, and Add keeps the two in step.
        /// </summary>
        private Dictionary<string, ComponentSetting> m_settingsByName;
        private ProviderBase m_provider;
        private bool m_hasChanges;

        internal SettingsCollection(string providerName)
        {
            string message;
            // An unknown provider name throws DeployException, with the same formatted text given
            // as both messages.
            if (!DeploymentProviderRegistry.ProviderFactories.TryGetProvider(providerName, out m_provider))
            {
                message = StringFormatter.Format(StringResources.ErrorProviderNotFound, providerName);
                throw new DeployException(KeyCode.ProviderNotFound, message, message);
            }

            m_settings = new List<ComponentSetting>();
            m_settingsByName = new Dictionary<string, ComponentSetting>(StringComparer.OrdinalIgnoreCase);

            foreach (DeploymentSetting setting in Provider.GetSupportedSettings())
            {
                // The reserved-name check ignores case, so "PATH" is rejected as well.
                if (setting.Name.Equals("path", StringComparison.OrdinalIgnoreCase) ||
                    setting.Name.Equals("linkName", StringComparison.OrdinalIgnoreCase))
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ReservedSettingName, Provider.GetType(), setting.Name);
                }

                // Each Add sets HasChanges to true, so a new collection reports changes until
                // HasChanges is set to false.
                Add(new ComponentSetting(Provider, setting));
            }
        }

        /// <summary>
        /// Used only by Clone, which fills every field itself.
        /// </summary>
        private SettingsCollection()
        {
        }

        public IEnumerator<ComponentSetting> GetEnumerator()
        {
            return m_settings.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_settings.GetEnumerator();
        }

        public int Count
        {
            get { return m_settings.Count; }
        }

        public ComponentSetting this[string name]
        {
            get
            {
                ComponentSetting setting;
                if (m_settingsByName.TryGetValue(name, out setting))
                {
                    return setting;
                }

                // Unknown names throw KeyNotFoundException naming the provider, while TryGetItem
                // returns false for them.
                throw new KeyNotFoundException(StringFormatter.Format(StringResources.UnrecognizedProviderSetting, m_provider.Name, name));
            }
        }

        public bool TryGetItem(string name, out ComponentSetting setting)
        {
            return m_settingsByName.TryGetValue(name, out setting);
        }

        public T GetSettingValue<T>(string name, T defaultValue)
        {
            // Throws KeyNotFoundException for an unknown name, and only a null value falls back to
            // defaultValue. The cast unboxes exactly, so a stored int read as long throws
            // InvalidCastException.
            object value = m_settingsByName[name].Value;
            if (value == null)
            {
                return defaultValue;
            }

            return (T)value;
        }

        public bool HasSetting(string name)
        {
            return m_settingsByName.ContainsKey(name);
        }

        private void Add(ComponentSetting setting)
        {
            // The dictionary is added to first, so a duplicate name throws before the list
            // changes.
            m_settingsByName.Add(setting.Name, setting);
            m_settings.Add(setting);
            HasChanges = true;
        }

        internal ProviderBase Provider
        {
            get { return m_provider; }
        }

        internal bool HasChanges
        {
            get
            {
                if (m_hasChanges)
                {
                    return true;
                }

                foreach (ComponentSetting setting in m_settings)
                {
                    if (setting.IsModified)
                    {
                        return true;
                    }
                }

                return false;
            }
            set
            {
                // Setting true raises only the collection flag. Setting false also clears
                // IsModified on every setting.
                if (value)
                {
                    m_hasChanges = value;
                    return;
                }

                m_hasChanges = value;
                foreach (ComponentSetting setting in m_settings)
                {
                    setting.IsModified = value;
                }
            }
        }

        internal SettingsCollection Clone()
        {
            SettingsCollection clone = new SettingsCollection();

            clone.m_settings = new List<ComponentSetting>();
            foreach (ComponentSetting setting in m_settings)
            {
                // The copy receives the same ComponentSetting objects, so a change made through
                // one collection shows in the other.
                clone.m_settings.Add(setting);
            }

            clone.m_settingsByName = new Dictionary<string, ComponentSetting>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in m_settingsByName.Keys)
            {
                clone.m_settingsByName[name] = m_settingsByName[name];
            }

            clone.m_provider = m_provider;
            clone.m_hasChanges = m_hasChanges;
            return clone;
        }
    }
}
