/*
 * Event data naming a resource by its DSP redundancy rank and an index within that rank; both
 * values are fixed at construction.
 */
using System;
using System.Globalization;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    public class RedundantDspResourceEventArgs : EventArgs
    {
        #region Constructors

        public RedundantDspResourceEventArgs(RedundancyRank dspRedundancyRank, int index)
        {
            DspRedundancyRank = dspRedundancyRank;
            Index = index;
        }

        #endregion

        #region Properties

        public RedundancyRank DspRedundancyRank { get; private set; }

        public int Index { get; private set; }
        #endregion

        public override string ToString()
        {
            // Formats as "Index <index> in <rank> OCP", using the current culture's number format
            // for the index.
            return string.Format(CultureInfo.CurrentCulture.NumberFormat, "Index {0} in {1} OCP", Index,
                DspRedundancyRank);
        }
    }
}
