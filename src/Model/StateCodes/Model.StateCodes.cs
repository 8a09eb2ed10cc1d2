/*
 * Four keys numbered implicitly from Primary 0 to Quaternary 3.
 */
namespace Model.StateCodes
{
    enum BackupSettingKey
    {
        Primary,
        Secondary,
        Tertiary,
        Quaternary
    }
}
