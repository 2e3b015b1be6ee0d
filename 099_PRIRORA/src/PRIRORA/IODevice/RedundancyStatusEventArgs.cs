/*
 * Event data that adds a redundancy status to the rank and index from its base class.
 */
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    using System.Globalization;

    public class RedundancyStatusEventArgs : RedundantDspResourceEventArgs
    {
        #region Constructors

        public RedundancyStatusEventArgs(RedundancyRank dspRedundancyRank, int index, RedundancyStatus redundancyStatus)
            : base(dspRedundancyRank, index)
        {
            RedundancyStatus = redundancyStatus;
        }

        #endregion

        #region Properties

        public RedundancyStatus RedundancyStatus { get; private set; }
        #endregion

        public override string ToString()
        {
            // Prefixes the status to the base text, giving "<status> at Index <index> in <rank>
            // OCP".
            return string.Format(CultureInfo.CurrentCulture.NumberFormat, "{0} at {1}", this.RedundancyStatus, base.ToString());
        }
    }
}
