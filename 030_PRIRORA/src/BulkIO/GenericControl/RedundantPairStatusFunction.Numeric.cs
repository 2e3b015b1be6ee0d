/*
 * Shows whether a redundant port pair is active as an on or off numeric value, and sends a new
 * value each time the pair raises StatusChanged.
 */
using PRIRORA.BulkIO;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;

namespace BulkIO.GenericControl
{
    internal sealed class RedundantPairStatusFunction : OutputOnlyAssignerFunction
    {
        private readonly RedundantMadiPortPairDriver portPair;

        /// <summary>
        /// The name is parentNames followed by "CardRedundantPairStatus", and the base receives the
        /// pair index plus one, so pair 0 passes 1.
        /// </summary>
        public RedundantPairStatusFunction(AssignerRegularity regularity, int index, RedundantMadiPortPairDriver portPair,
            string parentNames = "")
            : base(
                  string.Concat(parentNames, "CardRedundantPairStatus"),
                  regularity,
                  index,
                  portPair.Index + 1,
                  DisplayAs.Numeric,
                  LedValueEventArgs.Off)
        {
            this.portPair = portPair;
            this.portPair.StatusChanged += this.OnStatusChanged;
            // Sends the current state at once, so displays are correct before the first status
            // change.
            UpdateDisplays();
        }

        private void OnStatusChanged(object sender, System.EventArgs e) => UpdateDisplays();

        private void UpdateDisplays()
        {
            SendToDisplays(portPair.RedundancyIsActive
                ? LedValueEventArgs.On
                : LedValueEventArgs.Off);
        }
    }
}
