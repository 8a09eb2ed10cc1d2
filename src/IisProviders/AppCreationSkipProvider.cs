/*
 * Registers the SkipAppCreation setting for the iisApp provider through the base setting class.
 */
namespace IisProviders
{
    internal class AppCreationSkipProvider : oo.ProviderSettingBase
    {
        internal const string SkipAppCreationSetting = "SkipAppCreation";

        internal AppCreationSkipProvider()
            : base(SkipAppCreationSetting, "iisApp")
        {
        }
    }
}
