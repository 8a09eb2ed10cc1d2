/*
 * Keeps static lists of provider instances and of types picked out by attribute from loaded
 * assemblies, and exposes them as sequences. Assemblies are loaded either by file path or by name.
 * A load failure is logged and gives null, and an assembly that is not from the global assembly
 * cache is still returned but logged with a warning. RegisterTypes walks an assembly's types and
 * adds each one to every list whose marker attribute it carries, so the list fields must be
 * assigned before it runs. Two comparers order package infos by provider name and types by full
 * name.
 */
namespace Plugins.Providers {
    internal static partial class ProviderCatalog {
        /// <summary>
        /// Filled by RegisterTypes with one instance, made by ProviderBase.Create, for each type
        /// marked with ProviderAttribute.
        /// </summary>
        private static System.Collections.Generic.List<yb.ProviderBase> providers;
        private static System.Collections.Generic.List<System.Type> bindingTypes;
        private static System.Collections.Generic.List<System.Type> serviceTypes;
        private static System.Collections.Generic.List<System.Type> componentTypes;
        private static System.Collections.Generic.List<System.Type> settingTypes;
        /// <summary>
        /// Not created here but on the first read of LoadErrors, so it stays null until then.
        /// </summary>
        private static System.Collections.Generic.List<System.Exception> loadErrors;
        /// <summary>
        /// The object handed out is the live list, so an enumeration taken earlier sees types
        /// registered later.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<yb.ProviderBase> Providers {
            get {
                return providers;
            }
        }
        public static System.Collections.Generic.IEnumerable<System.Type> BindingTypes {
            get {
                return bindingTypes;
            }
        }
        public static System.Collections.Generic.IEnumerable<System.Type> ServiceTypes {
            get {
                return serviceTypes;
            }
        }
        public static System.Collections.Generic.IEnumerable<System.Type> ComponentTypes {
            get {
                return componentTypes;
            }
        }
        public static System.Collections.Generic.IEnumerable<System.Type> SettingTypes {
            get {
                return settingTypes;
            }
        }
        /// <summary>
        /// Unlike the other properties this returns the List itself, so callers can add errors to
        /// it directly.
        /// </summary>
        public static System.Collections.Generic.List<System.Exception> LoadErrors {
            get {
                if ((object)loadErrors == null) {
                    loadErrors = new System.Collections.Generic.List<System.Exception>();
                }
                return loadErrors;
            }
        }
        /// <summary>
        /// Delegates to CollectProviderNames, passing true.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetProviderNames() {
            return CollectProviderNames(true);
        }
        private static System.Reflection.Assembly LoadProviderAssemblyFile(string assemblyPath) {
            System.Reflection.Assembly assembly;
            try {
                assembly = AssemblyLoading2.AssemblyLoader.LoadAssemblyFile(assemblyPath);
            } catch (Microsoft.Web.Deployment.DeploymentException exception) {
                App.TraceHelpers.TraceHelper.LogError(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.DeploymentAgentException, new object[]{exception}));
                return null;
            }
            // A non-GAC assembly is still returned; the warning is the only consequence.
            if (!assembly.GlobalAssemblyCache) {
                App.TraceHelpers.TraceHelper.LogWarning(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.GacAssemblyProviderNoGacDir, new object[]{assemblyPath}));
            }
            return assembly;
        }
        /// <summary>
        /// Same steps as LoadProviderAssemblyFile, but resolves by assembly name, and that name is
        /// what appears in the messages.
        /// </summary>
        private static System.Reflection.Assembly LoadProviderAssembly(string assemblyName) {
            System.Reflection.Assembly assembly;
            try {
                assembly = AssemblyLoading2.AssemblyLoader.LoadAssembly(assemblyName);
            } catch (Microsoft.Web.Deployment.DeploymentException exception) {
                App.TraceHelpers.TraceHelper.LogError(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.DeploymentAgentException, new object[]{exception}));
                return null;
            }
            if (!assembly.GlobalAssemblyCache) {
                App.TraceHelpers.TraceHelper.LogWarning(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.GacAssemblyProviderNoGacDir, new object[]{assemblyName}));
            }
            return assembly;
        }
        /// <summary>
        /// assemblyName is used only in the warning text.
        /// </summary>
        private static void RegisterTypes(System.Collections.Generic.IEnumerable<System.Type> types, string assemblyName) {
            bool found = false;
            // An explicit enumerator with Dispose in finally, which behaves like foreach, so the
            // enumerator is disposed even if Create or Add throws partway through.
            System.Collections.Generic.IEnumerator<System.Type> enumerator = types.GetEnumerator();
            try {
                while (((System.Collections.IEnumerator)(enumerator)).MoveNext()) {
                    System.Type type = enumerator.Current;
                    // The checks are separate ifs, not else-if, so a type carrying both
                    // ProviderAttribute and OperationAttribute lands in providers and in
                    // serviceTypes.
                    if (ob.InstanceFactory.HasAttribute<mr.ProviderAttribute>(type)) {
                        yb.ProviderBase provider = yb.ProviderBase.Create(type);
                        providers.Add(provider);
                        found = true;
                    }
                    if (ob.InstanceFactory.HasAttribute<App.Markers.DeploymentMarkerAttribute>(type)) {
                        bindingTypes.Add(type);
                        found = true;
                    }
                    if (ob.InstanceFactory.HasAttribute<TargetAttributes.EnumTargetAttribute>(type)) {
                        componentTypes.Add(type);
                        found = true;
                    }
                    if (ob.InstanceFactory.HasAttribute<Markers.ObsoleteMarkerAttribute>(type)) {
                        settingTypes.Add(type);
                        found = true;
                    }
                    if (ob.InstanceFactory.HasAttribute<zz.OperationAttribute>(type)) {
                        serviceTypes.Add(type);
                        found = true;
                    }
                }
            }
            finally {
                if ((object)enumerator != null) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            // Warns when no type carried any of the five attributes, which includes the case where
            // types is empty.
            if (!found) {
                App.TraceHelpers.TraceHelper.LogWarning(vz.LogLevel.Providers, an.StringFormatter.Format(Deployment.Resources.StringResources.CouldNotFindWebDeployTypes, new object[]{assemblyName}));
            }
        }
        /// <summary>
        /// The same reference, or two nulls, gives 0, and null sorts before any non-null. For
        /// example, "Web" against "web" gives 0 because case is ignored.
        /// </summary>
        private static int CompareByTitle(Packages.IPackageInfo left, Packages.IPackageInfo right) {
            if ((object)left == (object)right) {
                return 0;
            }
            if (left == null) {
                return -1;
            }
            if (right == null) {
                return 1;
            }
            return string.Compare(left.ProviderName, right.ProviderName, System.StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Orders by FullName in the same way. For example, "A.B" against "a.c" compares "a.b" with
        /// "a.c" and returns a negative value.
        /// </summary>
        private static int CompareByFullName(System.Type left, System.Type right) {
            if (left == right) {
                return 0;
            }
            if (left == (System.Type)null) {
                return -1;
            }
            if (right == (System.Type)null) {
                return 1;
            }
            return string.Compare(left.FullName, right.FullName, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
