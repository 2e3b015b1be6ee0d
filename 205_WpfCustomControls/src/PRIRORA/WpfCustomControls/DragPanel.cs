using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The panel of a plot that is manipulated by dragging: its children (the plot's thumbs,
    /// <see cref="PlotManipulation.PlotThumb"/>) are laid out from its top-left corner and place themselves by their
    /// margins.
    /// </summary>
    public class DragPanel : Grid
    {
    }
}
