/*
 * Internal enum whose three options take the default values 0, 1 and 2.
 */
namespace SetupMenu.Controls.Broadcast
{
    internal enum StreamSitePaneEditor
    {
        OwnAll,
        TakeAll,
        ReleaseAll
    }
}
