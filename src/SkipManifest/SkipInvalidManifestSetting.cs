/*
 * A provider setting named "skipInvalid" whose alternate name is fixed as "manifest".
 */
namespace SkipManifest
{
    class SkipInvalidManifestSetting : oo.ProviderSettingBase
    {
        internal const string SkipInvalidKey = "skipInvalid";

        public SkipInvalidManifestSetting()
            : base(SkipInvalidKey, "manifest")
        {

        }
    }
}
