/*
 * Declares a string-valued deployment setting stored under the key AppOfflineTemplate. The caller
 * supplies only the error description, and the display name and description texts are read from
 * the shared string resources.
 */
using System;

namespace AppOfflineSettings
{
    internal class AppOfflineSetting : ach.DeploymentSetting
    {
        internal const string TemplateKeyName = "AppOfflineTemplate";

        internal AppOfflineSetting(string errorDescription)
            : base(AppOfflineSetting.TemplateKeyName, errorDescription)
        {
        }

        public override Type ValueType { get { return typeof(System.String); } }

        public override string DisplayName { get { return Deployment.Resources.StringResources.AppOfflineProviderSettingDescription; } }
        public override string Description { get { return Deployment.Resources.StringResources.AppOfflineProviderSettingFriendlyName; } }
    }
}
