// Stand-in for WPF's System.Windows.Controls.SelectionMode (PresentationFramework), which Mono has not: view models that
// hold a list's selection mode (189's file browser, under the path presets of 033's channel details) can then be made
// under Mono. As in WPF: one item at a time, several toggled one by one, or several picked with modifier keys.
namespace System.Windows.Controls
{
    public enum SelectionMode
    {
        Single,
        Multiple,
        Extended,
    }
}
