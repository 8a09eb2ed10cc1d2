/*
 * Defines the per-provider ignoreErrors setting, which holds a list of integer codes.
 * GetIgnoreErrorCodes loads that list from a ProviderInfo under the same name, and
 * ContainsIgnoredCode tests one code against an already loaded list, so callers can load once and
 * test many codes.
 */
using Deployment.Resources;
using Providers4;
using SettingTypes;

namespace App.Errors
{
    internal class IgnoreErrorsSetting : IntListSetting
    {
        private const string SettingName = "ignoreErrors";

        internal IgnoreErrorsSetting(string providerName) : base(SettingName, providerName)
        {
        }

        public override string DisplayName
        {
            get { return StringResources.DescriptionIgnoreErrorsSetting; }
        }

        public override string Description
        {
            get { return StringResources.FriendlyNameIgnoreErrorsSetting; }
        }

        public static int[] GetIgnoreErrorCodes(ProviderInfo info)
        {
            return IntListSetting.LoadIntList(SettingName, info);
        }

        public static bool ContainsIgnoredCode(int code, int[] codes)
        {
            return IntListSetting.ContainsValue(code, codes);
        }
    }
}
