namespace Plugins.Providers {
    /// <summary>
    /// The loading half of the catalog: on first use it registers the types of the program's own
    /// assembly, then those of each extension assembly installed under the Extensibility
    /// registry key (one subkey per assembly name).
    /// </summary>
    internal static partial class ProviderCatalog {
        private const string ExtensibilityKeyPath = "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3\\Extensibility";

        static ProviderCatalog() {
            providers = new System.Collections.Generic.List<yb.ProviderBase>();
            bindingTypes = new System.Collections.Generic.List<System.Type>();
            serviceTypes = new System.Collections.Generic.List<System.Type>();
            componentTypes = new System.Collections.Generic.List<System.Type>();
            settingTypes = new System.Collections.Generic.List<System.Type>();
            System.Reflection.Assembly own = typeof(ProviderCatalog).Assembly;
            RegisterTypes(own.GetTypes(), own.FullName);
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ExtensibilityKeyPath, false)) {
                if (key != null) {
                    foreach (string assemblyName in key.GetSubKeyNames()) {
                        System.Reflection.Assembly assembly = LoadProviderAssembly(assemblyName);
                        if (assembly != null) {
                            RegisterTypes(assembly.GetTypes(), assemblyName);
                        }
                    }
                }
            }
            componentTypes.Sort(CompareByFullName);
            bindingTypes.Sort(CompareByFullName);
            settingTypes.Sort(CompareByFullName);
        }

        /// <summary>
        /// The names of the registered provider factories, in the order they were registered.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<string> CollectProviderNames(bool includePrivate) {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (yb.ProviderBase provider in providers) {
                names.Add(provider.Name);
            }
            return names;
        }
    }
}
