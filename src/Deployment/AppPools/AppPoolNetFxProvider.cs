namespace Deployment.AppPools {
    /// <summary>
    /// Application pool provider for the .NET Framework version setting.
    /// </summary>
    internal class AppPoolNetFxProvider : lb.ProviderBase {
        internal const string ProviderId = "appPoolNetFx";
        private System.Collections.Generic.Dictionary<string, string> knownValues;
        internal AppPoolNetFxProvider(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context) : 
                base(info, context) {
        }
        public override string ProviderName {
            get {
                return "appPoolNetFx";
            }
        }
        protected override string CurrentValue {
            get {
                // The configured NetFxVersion setting wins; "v2.0" is used only when it is absent.
                return Info.Target.GetSettingValue<string>("NetFxVersion", "v2.0");
            }
        }
        protected override string ConfigAttributeName {
            get {
                return "managedRuntimeVersion";
            }
        }
        /// <summary>
        /// Built once per instance and then cached. Each known version name maps to itself under a
        /// case-insensitive comparer, so a lookup with any casing returns the canonical spelling.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, string> AllowedValues {
            get {
                if ((this.knownValues == null)) {
                    this.knownValues = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
                    System.Collections.Generic.IEnumerator<VersionInfo.FrameworkVersion> enumerator = VersionInfo.FrameworkVersion.GetKnownVersions().GetEnumerator();
                    try {
                        while (((System.Collections.IEnumerator)(enumerator)).MoveNext()) {
                            VersionInfo.FrameworkVersion version = enumerator.Current;
                            knownValues[version.VersionName] = version.VersionName;
                        }
                    }
                    finally {
                        if ((object)enumerator != null) {
                            ((System.IDisposable)(enumerator)).Dispose();
                        }
                    }
                }
                return knownValues;
            }
        }
    }
}
