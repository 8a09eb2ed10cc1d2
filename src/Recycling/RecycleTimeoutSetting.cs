/*
 * An integer-typed deployment setting named "timeout", tied to "recycleApp". Both of its display
 * texts come from string resources.
 */
namespace Recycling {
    using System;
    using Deployment.Resources;

    internal class RecycleTimeoutSetting : ach.DeploymentSetting {
        internal const string TimeoutName = "timeout";

        /// <summary>
        /// The name and the "recycleApp" node are fixed here, so every instance describes the same
        /// setting.
        /// </summary>
        internal RecycleTimeoutSetting()
            : base(TimeoutName, "recycleApp") {
        }

        public override Type ValueType {
            get { return typeof(int); }
        }

        public override string DisplayName {
            get { return StringResources.DescriptionProviderSettingRecycleAppTimeout; }
        }

        public override string Description {
            get { return StringResources.FriendlyNameProviderSettingRecycleAppTimeout; }
        }
    }
}
