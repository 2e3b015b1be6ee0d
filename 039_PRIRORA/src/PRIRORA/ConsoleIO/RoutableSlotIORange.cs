/*
 * Routable IO range that also records which sub-host and slot it belongs to, and has a settable
 * slot name.
 */
using System.Globalization;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.ConsoleIO
{
    public class RoutableSlotIORange<TSource, TDest> : RoutableIORange<TSource, TDest>, global::ConsoleIO.IIdentifiesSlot
        where TSource : IRoutable
        where TDest : IRoutable
    {
        #region Fields

        private readonly SubHostID subHostId_;
        private readonly int slotIndex_;
        /// <summary>
        /// Null until assigned; the slot name is the only value that can change after construction.
        /// </summary>
        private string slotName_;
        #endregion

        #region Initialization

        public RoutableSlotIORange(SubHostID subHostId, int slotIndex)
        {
            subHostId_ = subHostId;
            slotIndex_ = slotIndex;
        }

        #endregion

        #region Public Properties

        public SubHostID SubHostId
        {
            get { return subHostId_; }
        }

        public int SlotIndex
        {
            get { return slotIndex_; }
        }

        public string SlotName
        {
            // With no name set, the slot index in invariant culture is used, so slot 12 reads
            // "12". Setting null brings that fallback back.
            get { return slotName_ ?? SlotIndex.ToString(CultureInfo.InvariantCulture); }
            set { slotName_ = value; }
        }
        #endregion
    }
}
