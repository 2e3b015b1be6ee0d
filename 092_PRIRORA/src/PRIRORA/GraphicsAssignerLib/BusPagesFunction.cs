/*
 * Publishes a bit mask of the pages of a bus's formatted layer that hold at least one assigned
 * regular. Each page covers pageSize consecutive layer positions. The mask is computed once at
 * construction and again on every change of that layer. Input is ignored, so the value comes only
 * from the layer.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib
{
    public class BusPagesFunction : AssignerFunction
    {
        private readonly int _busPageSize;
        private readonly IAssignerLayer _layer;
        private readonly AssignerRegularity _busRegularity;
        private static readonly SeverityTraceSource Debug = new SeverityTraceSource("BusPagesFunction");

        public BusPagesFunction(string name, AssignerRegularity regularity, int regular, int index, AssignerRegularity busRegularity, int pageSize, LedColourType funcColour = default(LedColourType))
            : base(name, regularity, regular, index, DisplayAs.Analogue, new IntValueEventArgs(0), InputValidity.NotUsed, OutputValidity.LatchOnly, DisplayUnits.Discrete, funcColour)
        {
            _busRegularity = busRegularity;
            _busPageSize = pageSize;
            // The layer is looked up by "Formatted" plus the bus regularity name. If no such layer
            // exists, nothing is computed or subscribed, and the display keeps its initial 0.
            _layer = LayerManager.Instance.GetLayer("Formatted" + busRegularity);
            if (_layer != null)
            {
                UpdatePages();
                _layer.OnLayerChanged += LayerChanged;
            }
            else
            {
                Debug.TraceEvent(TraceEventType.Error, 0, "Could not find formatted layer for bus regularity {0}.", busRegularity);
            }
        }

        private void UpdatePages()
        {
            int pageBits = 0;
            for (int i = 0; i <= AssignerRegularityHelper.NumRegulars(_busRegularity); i++)
            {
                int regular;
                AssignerRegularity regularity;
                if (_layer.GetRegular(i, out regular, out regularity))
                {
                    // Example: with a page size of 8, position 19 falls on page 2 and sets bit 4.
                    // Filled positions 0 and 19 together give a mask of 1 | 4 = 5.
                    int page = i / _busPageSize;
                    // Only pages 0 to 31 fit in an int mask; a higher page is logged and left out
                    // of the mask.
                    if (page > 31)
                    {
                        Debug.TraceEvent(TraceEventType.Error, 0, "UpdatePages unable to represent {0} page {1} in an int bitfield", _busRegularity, page);
                    }
                    else
                    {
                        pageBits = pageBits | (1 << page);
                    }
                }
            }

            SendToDisplays(new IntValueEventArgs(pageBits));
        }

        /// <summary>
        /// The old and new layer numbers are not used, because the whole mask is rebuilt from the
        /// layer's current contents.
        /// </summary>
        private void LayerChanged(int oldLayer, int newLayer)
        {
            UpdatePages();
        }

        protected override void Input(ValueEventArgs e)
        {
            // No support required
        }
    }
}
