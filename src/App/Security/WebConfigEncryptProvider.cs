/*
 * A string-valued deployment setting whose name is fixed and whose key comes from the caller, with
 * its display name and description read from resource strings.
 */
using System;
using ach;
using Deployment.Resources;

namespace App.Security
{
    internal class WebConfigEncryptProvider : DeploymentSetting
    {
        /// <summary>
        /// Passed to the base as the setting name, so instances differ only by key.
        /// </summary>
        internal const string ProviderName = "WebConfigEncryptProvider";

        internal WebConfigEncryptProvider(string key) : base(ProviderName, key)
        {
        }

        public override Type ValueType
        {
            get { return typeof(string); }
        }

        public override string DisplayName
        {
            get { return StringResources.EncryptionProviderSettingDescription; }
        }

        public override string Description
        {
            get { return StringResources.EncryptionProviderSettingFriendlyName; }
        }
    }
}
