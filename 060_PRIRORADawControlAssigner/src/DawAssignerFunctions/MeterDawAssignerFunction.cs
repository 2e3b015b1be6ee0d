/*
 * Abstract stereo meter that takes levels from the DAW on MeterTalkback and never sends to it.
 * Each function owns two consecutive meter slots, worked out from its Regular, and derived classes
 * supply the formatting for each leg. The constructor first registers receive-only handlers for
 * the peak-reset, loss-of-signal and overload messages, then fixes both slots. CollatePrepareData
 * then describes those two slots, left first, in the MeterPrepareEventArgs sent to the displays.
 */
using System;
using System.Collections.Generic;
using Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Basic version of Meter function for DAW
    /// </summary>
    public abstract class MeterDawAssignerFunction : DawAssignerFunction
    {
        #region MeterSlotInfo Struct

        /// <summary>
        /// Pairs a meter slot index with the formatting to use for that leg; it is immutable once
        /// built.
        /// </summary>
        protected struct MeterSlotInfo
        {
            private readonly int m_SlotIndex;
            private readonly MeterSourceFormattingInfo m_FormattingInfo;

            public MeterSlotInfo(int slotIndex, MeterSourceFormattingInfo formattingInfo)
            {
                m_SlotIndex = slotIndex;
                m_FormattingInfo = formattingInfo;
            }

            public int SlotIndex => m_SlotIndex;

            public MeterSourceFormattingInfo FormattingInfo => m_FormattingInfo;
        }

        #endregion // MeterSlotInfo Struct

        #region Protected Fields and Properties

        /// <summary>
        /// Leg 0 is the left channel and leg 1 the right. This is called from the base constructor,
        /// before any derived constructor body has run.
        /// </summary>
        protected abstract MeterSourceFormattingInfo GetLegMeterSourceFormattingInfo(int legIndex);
        #endregion

        #region Fields / Properties

        private const bool c_SendsToDaw = false;
        private const bool c_ReceivesFromDaw = true;
        /// <summary>
        /// Passed as the application index of every MeterEntry built in CollatePrepareData.
        /// </summary>
        private const short c_ApplicationIndex = 0;

        private readonly MeterSlotInfo m_LeftMeterSlotInfo;
        private readonly MeterSlotInfo m_RightMeterSlotInfo;

        /// <summary>
        /// Static list shared by all meter functions; every instance registers each of these five
        /// messages.
        /// </summary>
        private static readonly List<DawControlMessage> s_AssociatedResetMessages = new List<DawControlMessage>{
            DawControlMessage.MeterPeakReset, DawControlMessage.MeterLossOfSignalWarning,
            DawControlMessage.MeterLossOfSignalWarning2, DawControlMessage.MeterOverloadIndication,
            DawControlMessage.MeterOverloadIndication2 };

        protected MeterSlotInfo LeftMeterSlotInfo => m_LeftMeterSlotInfo;
        protected MeterSlotInfo RightMeterSlotInfo => m_RightMeterSlotInfo;

        #endregion

        #region Constructor
        protected MeterDawAssignerFunction(FunctionId functionId, string[] legends)
            : base(functionId, legends, DisplayAs.StereoMeter, DawControlMessage.MeterTalkback, c_SendsToDaw, c_ReceivesFromDaw)
        {
            // Because all the messages use the same (overloaded) handler method, we assign
            // the would-be reset messages to the same function
            s_AssociatedResetMessages.ForEach(EnableConfig);
            // Using out parameters lets the helper assign the two readonly slot fields.
            ChangeNode(out m_LeftMeterSlotInfo, out m_RightMeterSlotInfo);
        }
        #endregion

        #region Changing the Daw
        protected override ValueEventArgs GetDefaultValue()
        {
            return NoValueEventArgs;
        }
        #endregion Changing the Daw
        #region Construction functions

        #region ChangeClass and ChangeCaption
        private void ChangeNode(out MeterSlotInfo leftMeterSlotInfo, out MeterSlotInfo rightMeterSlotInfo)
        {
            // Slots are allocated in pairs from a 1-based Regular: Regular 1 gives slots 0 and 1,
            // and Regular 3 gives slots 4 and 5.
            int leftIndex = (Regular - 1) * 2;
            int rightIndex = leftIndex + 1;

            leftMeterSlotInfo = new MeterSlotInfo(leftIndex, GetLegMeterSourceFormattingInfo(0));
            rightMeterSlotInfo =  new MeterSlotInfo(rightIndex, GetLegMeterSourceFormattingInfo(1));
        }
        #endregion // ChangeDawPort and ChangeCaption

        #endregion Construction functions

        #region CollatePrepareData

        /// <summary>
        /// Prepare the PrepareEventArgs that we will send. Derive from PrepareEventArgs and
        /// override this method to send more information on Prepare().
        /// </summary>
        protected override void CollatePrepareData()
        {
            MeterPrepareEventArgs meterPrepareData = PrepareData as MeterPrepareEventArgs;
            if (meterPrepareData == null)
            {
                meterPrepareData = new MeterPrepareEventArgs();
                PrepareData = meterPrepareData;
            }

            // Tells the displays that the levels already have ballistics applied.
            meterPrepareData.BallisticsAlreadyApplied = true;

            // Aliases will have 2 slots, left and right
            meterPrepareData.SourceInfoList.Clear();

            // The list is cleared just above, so repeated collation always leaves exactly two
            // entries, with index 0 as left and index 1 as right.
            MeterSlotInfo[] slotInfo = { m_LeftMeterSlotInfo, m_RightMeterSlotInfo };
            foreach (var slot in slotInfo)
            {
                // Each entry carries the slot index in its MeterEntry; the domain and application
                // index are fixed.
                meterPrepareData.SourceInfoList.Add(new MeterPrepareEventArgs.SourceInfo
                    (
                        new MeterEntry(MeterDomain.Output /* Just use Output - not used */,
                            c_ApplicationIndex /* Application Index - not used */, slot.SlotIndex,
                            0),
                        slot.FormattingInfo
                     ));
            }

            // Overload indication is drawn across the entire meter width.
            meterPrepareData.MeterOverloadDisplayMode = MeterOverloadDisplayMode.EntireWidth;

            // Called last, so the base class sees the fully filled meter data.
            base.CollatePrepareData();
        }
        #endregion // CollatePrepareData

        #region Implementation

        private void EnableConfig(DawControlMessage settingsCtl)
        {
            // The flags follow the send-then-receive order, so these extra messages are
            // receive-only, matching the meter's main message.
            AddAdditionalMessageHandler(settingsCtl, false, true);
        }
        #endregion
    }
}
