/*
 * Defines a deployment setting stored under the key "addExcludedProviders" whose value is a single
 * string passed straight to the base constructor; ValueType reports string, and the display name
 * and description come from string resources.
 */
using System;
using ach;
using Deployment.Resources;

namespace ExcludedProviders
{
    internal class ExcludedProvidersSetting : DeploymentSetting
    {
        internal const string ExcludedProvidersKey = "addExcludedProviders";
        internal ExcludedProvidersSetting(string value)
            : base(ExcludedProvidersKey, value)
        {
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        public override string DisplayName
        {
            get { return StringResources.AddExcludedProvidersSettingInfoDescription; }
        }

        public override string Description
        {
            get { return StringResources.AddExcludedProvidersSettingInfoFriendlyName; }
        }
    }
}
