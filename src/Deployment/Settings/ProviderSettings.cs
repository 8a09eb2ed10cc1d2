namespace Deployment.Settings {
    /// <summary>
    /// Serialization writes the provider name, the path, and only the components whose Value is
    /// non-null. The values are written as parallel name and value string arrays.
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerDisplayAttribute("Name = {Factory.Name}, Path = {Path}")]
    public class ProviderSettings : System.Runtime.Serialization.ISerializable, ty.IChangeTracked {
        private SettingsCollections.SettingsCollection settings;
        private bool isChanged;
        private System.Collections.Generic.List<string> pathHistory = new System.Collections.Generic.List<string>();
        private string path = string.Empty;
        /// <summary>
        /// The enum member name becomes the provider name.
        /// </summary>
        public ProviderSettings(Limits.TimeoutLimit kind) : 
                this(kind.ToString()) {
        }
        public ProviderSettings(string providerName) {
            settings = new SettingsCollections.SettingsCollection(providerName);
        }
        /// <summary>
        /// A null sequence leaves every component at its default. Settings whose Value is null are
        /// skipped, so they never overwrite a default with null.
        /// </summary>
        internal ProviderSettings(string providerName, System.Collections.Generic.IEnumerable<mf.ComponentSetting> componentSettings) : 
                this(providerName) {
            if ((object)componentSettings != null) {
                System.Collections.Generic.IEnumerator<mf.ComponentSetting> enumerator = componentSettings.GetEnumerator();
                try {
                    while (((System.Collections.IEnumerator)(enumerator)).MoveNext()) {
                        mf.ComponentSetting setting = enumerator.Current;
                        if ((setting.Value != null)) {
                            Components[setting.Name].Value = setting.Value;
                        }
                    }
                }
                finally {
                    if ((object)enumerator != null) {
                        ((System.IDisposable)(enumerator)).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// The settings collection reference is shared, not copied, so component changes made
        /// through either instance show up in both. Path history and the change flag start fresh in
        /// the copy.
        /// </summary>
        internal ProviderSettings(ProviderSettings other) {
            path = other.path;
            settings = other.settings;
        }
        private static string GetProviderName(System.Runtime.Serialization.SerializationInfo info) {
            if ((object)info == null) {
                throw new System.ArgumentNullException("info");
            }
            return info.GetString("providerName");
        }
        /// <summary>
        /// The names and values arrays are read as parallel arrays. Values must be at least as long
        /// as names, or indexing throws. Deserialized values come back as strings, because
        /// GetObjectData stored them with ToString.
        /// </summary>
        protected ProviderSettings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                this(GetProviderName(info)) {
            path = info.GetString("path");
            string[] names = ((string[])(info.GetValue("names", typeof(string[]))));
            string[] values = ((string[])(info.GetValue("values", typeof(string[]))));
            int index = 0;
            for (; (index < names.Length); index = (index + 1)) {
                Components[names[index]].Value = values[index];
            }
        }
        [System.Security.SecurityCriticalAttribute()]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            if ((object)info == null) {
                throw new System.ArgumentNullException("info");
            }
            // Setting AssemblyName makes deserialization resolve this type against that fixed
            // assembly identity rather than the assembly currently running this code.
            info.AssemblyName = "Microsoft.web.deployment, Version=7.1.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
            info.AddValue("providerName", ProviderKind.Name);
            System.Collections.Generic.List<string> names;
            System.Collections.Generic.List<string> values;
            // For the manifest provider, the "path" entry receives the XML subtree read from that
            // path, not the path string. Deserialization then assigns this XML text back into
            // path.
            if ((ProviderKind.Name == "manifest")) {
                System.Xml.XPath.XPathNavigator navigator = ks.XmlConfigProvider.CreateNavigator(path);
                System.IO.StringWriter stringWriter = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
                try {
                    System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(stringWriter);
                    navigator.WriteSubtree(xmlWriter);
                    xmlWriter.Flush();
                    info.AddValue("path", stringWriter.ToString());
                }
                finally {
                    if ((object)stringWriter != null) {
                        ((System.IDisposable)(stringWriter)).Dispose();
                    }
                }
            }
            else {
                info.AddValue("path", path);
            }
            names = new System.Collections.Generic.List<string>();
            values = new System.Collections.Generic.List<string>();
            System.Collections.Generic.IEnumerator<mf.ComponentSetting> enumerator = Components.GetEnumerator();
            try {
                while (((System.Collections.IEnumerator)(enumerator)).MoveNext()) {
                    mf.ComponentSetting setting = enumerator.Current;
                    // Components with a null Value are left out entirely, so after a round trip
                    // they keep their defaults.
                    if ((setting.Value != null)) {
                        names.Add(setting.Name);
                        values.Add(setting.Value.ToString());
                    }
                }
            }
            finally {
                if ((object)enumerator != null) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            info.AddValue("names", names.ToArray());
            info.AddValue("values", values.ToArray());
        }
        public System.Collections.Generic.IEnumerable<string> PathHistory {
            get {
                return pathHistory;
            }
        }
        public string Path {
            get {
                return path;
            }
            // Null is rejected, but an empty string is accepted. The previous path is pushed to
            // history only when the new value is non-empty. The first such assignment therefore
            // records the initial empty string. Any assignment marks the settings as changed, even
            // if the value is the same.
            set {
                if ((value == null)) {
                    throw new Microsoft.Web.Deployment.DeploymentException(new System.ArgumentNullException("value"), Deployment.Resources.StringResources.PathNotValidForProvider, new object[] {
                                value,
                                ProviderKind.Name});
                }
                if ((string.IsNullOrEmpty(value) == false)) {
                    this.pathHistory.Add(path);
                }
                path = value;
                isChanged = true;
            }
        }
        /// <summary>
        /// The provider path with its password resolved (a database provider's connection
        /// string), kept apart from Path.
        /// </summary>
        public string ProtectedValue { get; set; }
        public yb.ProviderBase ProviderKind {
            get {
                return settings.Provider;
            }
        }
        public SettingsCollections.SettingsCollection Components {
            get {
                return settings;
            }
        }
        /// <summary>
        /// Change tracking is the same state as IsEnabled. Reading it reports true if either the
        /// path flag or the component collection has changes.
        /// </summary>
        bool ty.IChangeTracked.IsEnabled {
            get {
                return IsEnabled;
            }
            set {
                IsEnabled = value;
            }
        }
        public bool IsEnabled {
            get {
                if (isChanged) {
                    return true;
                }
                return settings.HasChanges;
            }
            // Setting true raises only the local flag. Setting false clears both the local flag
            // and the collection's HasChanges, so IsEnabled reads false afterwards.
            internal set {
                if (value) {
                    isChanged = true;
                }
                else {
                    isChanged = false;
                    settings.HasChanges = false;
                }
            }
        }
    }
}
