using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The plot of a compressor's or gate's transfer function (031's DynamicsSectionTransferFunctionView names it
    /// TransferPlot). A control whose look its style's template gives; the view sets none of its members.
    /// </summary>
    public class CompressorGatePlot : Control
    {
    }
}
