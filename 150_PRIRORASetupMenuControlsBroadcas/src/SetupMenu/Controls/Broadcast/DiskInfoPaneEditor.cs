/*
 * Internal enum of three options, numbered 0, 1 and 2 by default.
 */
namespace SetupMenu.Controls.Broadcast
{
    internal enum DiskInfoPaneEditor
    {
        OwnAll,
        TakeAll,
        ReleaseAll
    }
}
