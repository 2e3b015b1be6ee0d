// Stand-in for WPF's System.Windows.Visibility (PresentationCore), which Mono has not: its values as WPF numbers them.
namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2,
    }
}
