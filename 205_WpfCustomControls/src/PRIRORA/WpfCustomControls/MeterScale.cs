using System.Collections.Generic;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>The scale beside a meter's bars; what it shows comes from its style's template.</summary>
    public class MeterScale : Control
    {
        /// <summary>
        /// The dB labels of a DAW controller's segmented meter, one per segment from the top down: the twelve levels
        /// a Mackie Control meter lights (the top one, 0 dB, is the overload segment).
        /// </summary>
        public static IReadOnlyList<double> DawScaleLabelValues { get; } =
            new[] { 0.0, -2.0, -4.0, -6.0, -8.0, -10.0, -14.0, -20.0, -30.0, -40.0, -50.0, -60.0 };
    }
}
