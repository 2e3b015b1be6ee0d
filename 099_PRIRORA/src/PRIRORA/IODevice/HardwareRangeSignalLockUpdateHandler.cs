/*
 * Keeps the last signal lock status reported by hardware for each redundancy rank and index, and
 * raises SignalLockStatusChanged with Locked or Unlocked. StatusCount must be set first: it builds
 * one flag array per rank, and status reports then write into those arrays.
 * ReAnnounceAllSignalLockStatuses replays the stored statuses of one rank.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    public sealed class HardwareRangeSignalLockUpdateHandler
    {
        public event EventHandler<SignalLockEventArgs> SignalLockStatusChanged;

        #region Private fields

        private Dictionary<RedundancyRank, bool[]> mSignalLockStatusLookupTable;
        private int mStatusCount;

        #endregion

        #region Private methods

        private static PortLock ConvertStatus(bool status)
        {
            return status
                ? PortLock.Locked
                : PortLock.Unlocked;
        }

        #endregion

        #region Properties

        public int StatusCount
        {
            get { return mStatusCount; }
            // Setting the count rebuilds the table with one array per RedundancyRank value, so
            // earlier statuses are lost and every index reads as Unlocked.
            set
            {
                mStatusCount = value;
                mSignalLockStatusLookupTable = new Dictionary<RedundancyRank, bool[]>();
                foreach (RedundancyRank rank in Enum.GetValues(typeof(RedundancyRank)))
                {
                    mSignalLockStatusLookupTable.Add(rank, new bool[mStatusCount]);
                }
            }
        }

        #endregion

        public HardwareRangeSignalLockUpdateHandler()
        {
        }

        #region Public methods

        /// <summary>
        /// Does nothing if StatusCount was never set; otherwise raises one event per index, in
        /// order. Example: stored [true, false, true] yields Locked, Unlocked, Locked for indices 0
        /// to 2.
        /// </summary>
        public void ReAnnounceAllSignalLockStatuses(RedundancyRank dspCoreRedundancyRank)
        {
            if (mSignalLockStatusLookupTable != null)
            {
                bool[] signalLockStatusArray = mSignalLockStatusLookupTable[dspCoreRedundancyRank];

                for (int i = 0; i < signalLockStatusArray.Length; i++)
                {
                    var lockStatus = ConvertStatus(signalLockStatusArray[i]);
                    OnSignalLockStatusChanged(new SignalLockEventArgs(dspCoreRedundancyRank, i, lockStatus));
                }
            }
        }

        /// <summary>
        /// An index outside 0 to StatusCount-1 throws before anything is stored. The event fires on
        /// every report, even if the status is unchanged.
        /// </summary>
        public void ProcessStatusReportedByHardware(int index, bool status, RedundancyRank dspCoreRedundancyRank)
        {
            bool[] signalLockStatusArray = mSignalLockStatusLookupTable[dspCoreRedundancyRank];
            if ((index < 0) || (index >= signalLockStatusArray.Length))
            {
                throw new ArgumentNullException("index");
            }

            signalLockStatusArray[index] = status;
            OnSignalLockStatusChanged(new SignalLockEventArgs(dspCoreRedundancyRank, index, ConvertStatus(status)));
        }

        #endregion

        #region Event Invocation

        private void OnSignalLockStatusChanged(SignalLockEventArgs args)
        {
            EventHandler<SignalLockEventArgs> handler = SignalLockStatusChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion
    }
}
