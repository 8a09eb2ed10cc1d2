/*
 * Defines the per-provider successReturnCodes setting, which holds a list of integer codes.
 * GetSuccessReturnCodes loads the list from a ProviderInfo using the same constant the constructor
 * registers, so the stored and read names stay identical.
 */
using Deployment.Resources;
using Providers4;
using SettingTypes;

namespace App.ReturnCodes
{
    internal class SuccessReturnCodesSetting : IntListSetting
    {
        private const string SettingName = "successReturnCodes";

        internal SuccessReturnCodesSetting(string providerName) : base(SettingName, providerName)
        {
        }

        public override string DisplayName
        {
            get { return StringResources.DescriptionSuccessReturnValuesSetting; }
        }

        public override string Description
        {
            get { return StringResources.FriendlyNameSuccessReturnValuesSetting; }
        }

        public static int[] GetSuccessReturnCodes(ProviderInfo info)
        {
            return IntListSetting.LoadIntList(SettingName, info);
        }
    }
}
