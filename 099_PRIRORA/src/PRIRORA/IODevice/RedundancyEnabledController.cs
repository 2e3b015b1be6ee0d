/*
 * Switches redundancy on or off for all settable hardware states at once. A request made before an
 * applier exists is remembered and reported as not applied, then replayed when the base class
 * hands over an applier. A request made after that goes straight to hardware and drops any pending
 * one. One lock guards both the pending value and the hardware write, so a replay and a new
 * request cannot interleave.
 */
namespace PRIRORA.IODevice
{
    using System;
    using System.Linq;
    using Severity;

    public sealed class RedundancyEnabledController : RedundancyController
    {
        #region Static fields
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RedundancyEnabledController");
        #endregion

        #region Fields
        private readonly object isRedundancyEnabledLock = new object();

        /// <summary>
        /// Pending request; null means none is waiting. Only the latest request made before
        /// hardware arrives is kept.
        /// </summary>
        private bool? isRedundancyEnabledSetWithoutHardware;
        #endregion

        public RedundancyEnabledController()
        {
        }

        protected override void HandleObtainedHardwareRedundancyApplier()
        {
            base.HandleObtainedHardwareRedundancyApplier();

            lock (this.isRedundancyEnabledLock)
            {
                if (this.isRedundancyEnabledSetWithoutHardware.HasValue)
                {
                    this.SetIsRedundancyEnabledStateToHardware(this.isRedundancyEnabledSetWithoutHardware.Value,
                        this.HardwareRedundancyApplier);
                    // Cleared after replay so the request is applied once.
                    this.isRedundancyEnabledSetWithoutHardware = null;
                }
            }
        }

        public bool SetIsRedundancyEnabled(bool isRedundancyEnabled)
        {
            lock (this.isRedundancyEnabledLock)
            {
                IAppliesRedundancyToHardware redundancyApplier = this.HardwareRedundancyApplier;
                if (redundancyApplier == null)
                {
                    this.isRedundancyEnabledSetWithoutHardware = isRedundancyEnabled;
                    return false;
                }

                // This newer request supersedes a pending one that the hardware arrival has not
                // yet replayed.
                this.isRedundancyEnabledSetWithoutHardware = null;
                this.SetIsRedundancyEnabledStateToHardware(isRedundancyEnabled, redundancyApplier);
                return true;
            }
        }

        private bool[] GetRedundancyStatesForNumSettableAndIsRedundancyEnabled(bool isRedundancyEnabled)
        {
            // Builds an array of NumSettableStates copies of the flag; for example, 3 and true
            // give [true, true, true].
            return Enumerable.Range(0, NumSettableStates).Select(i => isRedundancyEnabled).ToArray();
        }

        private void SetIsRedundancyEnabledStateToHardware(bool isRedundancyEnabled,
            IAppliesRedundancyToHardware redundancyApplier)
        {
            traceSource.TraceInformation("Set state to hardware - is redundancy enabled: {0}", isRedundancyEnabled);

            redundancyApplier.ApplyRedundantStatesToHardware(GetRedundancyStatesForNumSettableAndIsRedundancyEnabled(isRedundancyEnabled));
        }
    }
}
