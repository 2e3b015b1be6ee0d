/*
 * Groups momentary functions so that a quick tap on any one of them clears the pending press times
 * of all of them.
 */
namespace PRIRORA.AssignerLib.Adaptors
{
    using System.Collections.Generic;

    public class MomentaryIntercancelSet
    {
        private readonly List<LatchToMomentarySwitch.ICancelsPendingMomentary> functions = new List<LatchToMomentarySwitch.ICancelsPendingMomentary>();

        public MomentaryIntercancelSet()
        {
        }

        /// <summary>
        /// Cancels every registered function in registration order, including the one whose tap
        /// triggered it.
        /// </summary>
        public void CancelPendingMomentaryReleases()
        {
            foreach (var function in this.functions)
            {
                function.CancelPendingMomentaryAction();
            }
        }

        public void RegisterFunction(LatchToMomentarySwitch.ICancelsPendingMomentary momentaryIntercancellingFunction)
        {
            // Registering the same function twice adds it twice, so it is simply cleared twice.
            this.functions.Add(momentaryIntercancellingFunction);
        }
    }
}
