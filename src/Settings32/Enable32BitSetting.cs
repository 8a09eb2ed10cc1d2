/*
 * Provider setting named Enable32Bit, which the base class pairs with appPoolEnable32Bit.
 */
namespace Settings32
{
    internal class Enable32BitSetting : oo.ProviderSettingBase
    {
        internal const string Enable32BitName = "Enable32Bit";

        internal Enable32BitSetting() : base("Enable32Bit", "appPoolEnable32Bit") { }
    }
}
