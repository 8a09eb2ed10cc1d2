/*
 * A boolean deployment setting whose name and enclosing node path are supplied by the caller.
 * UseLatestKey holds the "useLatest" name, and both display texts come from string resources.
 */
namespace Settings3 {
    using System;
    using Deployment.Resources;

    internal class UseLatestOption : ach.DeploymentSetting {
        internal const string UseLatestKey = "useLatest";

        internal UseLatestOption(string name, string enclosingNodePath)
            : base(name, enclosingNodePath) {
        }

        public override Type ValueType {
            get { return typeof(bool); }
        }

        public override string DisplayName {
            get { return StringResources.UseLatestProviderSettingDescription; }
        }

        public override string Description {
            get { return StringResources.UseLatestProviderSettingFriendlyName; }
        }
    }
}
