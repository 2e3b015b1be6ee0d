namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// An app menu window that carries its own header (the status strip's message history window derives from it
    /// and hides in OnParentAppSelectedForView).
    /// </summary>
    public class HeaderWindow : AppMenuWindow
    {
    }
}
