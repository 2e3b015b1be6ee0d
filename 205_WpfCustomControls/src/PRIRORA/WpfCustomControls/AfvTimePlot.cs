using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The plot of an audio-follow-video envelope's timing (031's AfvTimingGraph names it TimePlot). A control whose look
    /// its style's template gives; the graph sets none of its members.
    /// </summary>
    public class AfvTimePlot : Control
    {
    }
}
