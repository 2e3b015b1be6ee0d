using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.AssignerConfig
{
    /// <summary>
    /// The function panel adaptors of the screen's channel strips: one per surface strip ("StripFP.", at the strip's
    /// SurfaceStrip regular), whose controls 026's strip groups hold in each strip's function panel page
    /// ("StripFP.FPAdaptor.Title" ...). Built by the channel view (022) and the front panel (025) with their groups.
    /// </summary>
    public class ScreenStripFunctionPanelLabelAdaptors : GroupBuilder
    {
        private static readonly Dictionary<int, FunctionPanelLabelAdaptor> adaptors = new Dictionary<int, FunctionPanelLabelAdaptor>();

        /// <summary>The adaptors made, by strip.</summary>
        public static IReadOnlyDictionary<int, FunctionPanelLabelAdaptor> Adaptors
        {
            get { return adaptors; }
        }

        protected override void BuildHelperFunctions()
        {
            foreach (int strip in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SurfaceStrip))
            {
                if (!adaptors.ContainsKey(strip))
                {
                    adaptors[strip] = new FunctionPanelLabelAdaptor("StripFP.", AssignerRegularity.SurfaceStrip, strip);
                }
            }
        }

        protected override void BuildControlGroups()
        {
        }

        protected override void BuildFunctionGroups()
        {
        }
    }
}
