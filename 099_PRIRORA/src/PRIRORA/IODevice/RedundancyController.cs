/*
 * Base controller that links redundancy logic to a hardware applier and relays hardware redundancy
 * status reports as ReceivedUpdateFromHardware events. Assigning the applier copies its
 * reported-status and settable-state counts, then calls a virtual hook so that subclasses can size
 * or replay their state against it. Each reported status is checked against the copied count
 * before the event is raised.
 */
using System;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    public class RedundancyController
    {
        #region Events

        public event EventHandler<RedundancyStatusEventArgs> ReceivedUpdateFromHardware;

        private void OnReceivedUpdateFromHardware(RedundancyStatusEventArgs args)
        {
            EventHandler<RedundancyStatusEventArgs> handler = ReceivedUpdateFromHardware;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

        #region Fields

        private IAppliesRedundancyToHardware hardwareRedundancyApplier;
		private int numSettableStates;
		private int numReportedStatuses;

        #endregion

        #region Construction and destruction

        public RedundancyController()
        {
        }

        #endregion

        #region Properties

        public IAppliesRedundancyToHardware HardwareRedundancyApplier
        {
            get { return hardwareRedundancyApplier; }
            set
            {
                hardwareRedundancyApplier = value;
				this.numReportedStatuses = hardwareRedundancyApplier.NumReportedStatuses;
				this.NumSettableStates = HardwareRedundancyApplier.NumSettableStates;

				// Runs after both counts are stored, so overrides can rely on NumSettableStates.
				this.HandleObtainedHardwareRedundancyApplier();
            }
        }

        public int NumSettableStates
        {
            get { return numSettableStates; }
            private set { numSettableStates = value; }
        }

		protected bool IndexSpecifiesValidReportedStatus(int index)
		{
			return index >= 0 && index < this.numReportedStatuses;
		}

		protected bool IndexSpecifiesValidSettableState(int index)
		{
			return index >= 0 && index < this.NumSettableStates;
		}

        #endregion

		#region Overrideable methods

		/// <summary>
		/// Called from the applier setter each time an applier is assigned.
		/// </summary>
		protected virtual void HandleObtainedHardwareRedundancyApplier()
		{
		}

		#endregion

		#region Public methods

		public void ProcessRedundancyStatusReportedByHardware(RedundancyRank dspCoreRedundancyRank, int index, RedundancyStatus redundancyStatus)
		{
			// Until an applier is assigned the reported count is 0, so every index is rejected
			// with ArgumentOutOfRangeException.
			if (!this.IndexSpecifiesValidReportedStatus(index))
			{
				throw new ArgumentOutOfRangeException("index");
			}

            this.OnReceivedUpdateFromHardware(new RedundancyStatusEventArgs(dspCoreRedundancyRank, index, redundancyStatus));
		}

		#endregion
	}
}
