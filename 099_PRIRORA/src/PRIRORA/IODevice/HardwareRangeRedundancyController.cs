/*
 * Tracks a redundancy on/off flag for each settable hardware state and sends the whole flag set to
 * the hardware applier on each change. The array is created when the base class receives an
 * applier. Callers then set redundancy for one port index, which the applier maps to a primary
 * state index and, in paired mode, also a secondary one. Updates run under one lock, so each write
 * to hardware sends a consistent snapshot.
 */
namespace PRIRORA.IODevice
{
    using System;

    public sealed class HardwareRangeRedundancyController : RedundancyController
    {
        #region Fields
        private readonly object isRedundantSetLock = new object();
        /// <summary>
        /// Flags persist between calls, so every write to hardware carries each state's last
        /// requested value, not just the changed one.
        /// </summary>
        private bool[] isRedundantSet;
        #endregion

        public HardwareRangeRedundancyController()
        {
        }

        protected override void HandleObtainedHardwareRedundancyApplier()
        {
            base.HandleObtainedHardwareRedundancyApplier();
            // Sized from NumSettableStates, which the base setter stores before calling this hook;
            // all flags start false.
            this.isRedundantSet = new bool[NumSettableStates];
        }

        /// <summary>
        /// Returns false and changes nothing until an applier exists. Example: NumSettableStates 4,
        /// pair (0, 1), paired mode: enabling sends [true, true, false, false].
        /// </summary>
        public bool SetIsRedundancyEnabledPerPortIndex(int index, bool isRedundancyEnabled)
        {
            lock (this.isRedundantSetLock)
            {
                if (this.HardwareRedundancyApplier == null)
                {
                    return false;
                }

                PrimarySecondaryPortIndicesPair primarySecondaryPortIndicesPair =
                    this.HardwareRedundancyApplier.GetPrimarySecondaryPortIndicesPair(index);
                this.SetPrimaryRedundancyState(isRedundancyEnabled, primarySecondaryPortIndicesPair);
                this.SetSecondaryRedundancyState(isRedundancyEnabled, primarySecondaryPortIndicesPair);
                this.ApplyRedundantStatesToHardware();
                return true;
            }
        }

        private void SetPrimaryRedundancyState(bool isRedundancyEnabled,
            PrimarySecondaryPortIndicesPair primarySecondaryPortIndicesPair)
        {
            int primaryIndex = primarySecondaryPortIndicesPair.PrimaryIndex;
            if (!this.IndexSpecifiesValidSettableState(primaryIndex))
            {
                throw new ArgumentOutOfRangeException("indicesPair",
                    "PrimaryIndex variable with value " + primaryIndex + " is out of range.");
            }

            this.isRedundantSet[primaryIndex] = isRedundancyEnabled;
        }

        private void SetSecondaryRedundancyState(bool isRedundancyEnabled,
            PrimarySecondaryPortIndicesPair primarySecondaryPortIndicesPair)
        {
            if (!this.HardwareRedundancyApplier.SetsRedundancyInPairs)
            {
                return;
            }

            int secondaryIndex = primarySecondaryPortIndicesPair.SecondaryIndex;
            if (!this.IndexSpecifiesValidSettableState(secondaryIndex))
            {
                throw new ArgumentOutOfRangeException("indicesPair",
                    "SecondaryIndex variable with value " + secondaryIndex + " is out of range.");
            }

            this.isRedundantSet[secondaryIndex] = isRedundancyEnabled;
        }

        private void ApplyRedundantStatesToHardware()
        {
            this.HardwareRedundancyApplier.ApplyRedundantStatesToHardware(this.isRedundantSet);
        }
    }
}
