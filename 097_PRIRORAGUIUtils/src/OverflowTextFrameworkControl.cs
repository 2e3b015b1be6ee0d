/*
 * Lists two choices as enum values: TextBlock and TextBox.
 */
namespace PRIRORA.GUIUtils
{
    public enum OverflowTextFrameworkControl
    {
        TextBlock,
        TextBox
    }
}
