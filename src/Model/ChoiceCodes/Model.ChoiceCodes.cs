/*
 * A two-state enum: implicit numbering makes Disabled 0 and Enabled 1.
 */
namespace Model.ChoiceCodes
{
    enum ToggleState
    {
        Disabled,
        Enabled
    }
}
