/*
 * An interface for a key-value item whose Key is read-only and whose Value is writable.
 */
namespace Model.NamedSetting
{
    interface ConfigItem
    {
        string Key { get; }
        string Value { get; set; }
    }

}
