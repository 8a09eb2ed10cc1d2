/*
 * Declares the recycleMode deployment setting on ach.DeploymentSetting, passing the key
 * "recycleMode" and "recycleApp" to the base, and reports Shapes.Shape as its value type.
 */
using System;

namespace RecycleMode
{
    internal class RecycleModeProvider : ach.DeploymentSetting
    {
        internal const string RecycleModeKey = "recycleMode";

        internal RecycleModeProvider()
            : base(RecycleModeKey, "recycleApp")
        {
        }

        public override Type ValueType { get { return typeof(Shapes.Shape); } }

        public override string DisplayName { get { return Deployment.Resources.StringResources.DescriptionProviderSettingRecycleMode; } }

        public override string Description { get { return Deployment.Resources.StringResources.FriendlyNameProviderSettingRecycleMode; } }
    }
}
