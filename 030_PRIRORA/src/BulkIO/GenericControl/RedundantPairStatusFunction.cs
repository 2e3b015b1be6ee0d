/*
 * Shows whether a redundant MADI port pair currently has redundancy active as an on/off LED. The
 * constructor subscribes to the driver's StatusChanged event and pushes the current state at once,
 * so the display is right before any event fires.
 */
using PRIRORA.BulkIO;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using System;

namespace BulkIO.GenericControl
{
    /// \ingroup BulkIO
    internal sealed class RedundantPairStatusFunction : OutputOnlyAssignerFunction
    {
        private readonly RedundantMadiPortPairDriver _portPairDriver;
        /// <summary>
        /// The function index is one above the driver's Index, so driver 0 appears as function 1.
        /// </summary>
        public RedundantPairStatusFunction(AssignerRegularity regularity, int regular, RedundantMadiPortPairDriver portPairDriver, string namePrefix = "")
            : base(namePrefix + "CardRedundantPairStatus", regularity, regular, portPairDriver.Index + 1, DisplayAs.LedDisplayForm, LedValueEventArgs.Off)
        {
            _portPairDriver = portPairDriver;
            _portPairDriver.StatusChanged += OnStatusChanged;
            UpdateControl();
        }

        private void OnStatusChanged(object sender, EventArgs e)
        {
            UpdateControl();
        }

        private void UpdateControl()
        {
            // Each status event re-reads RedundancyIsActive rather than using anything carried by
            // the event.
            SendToDisplays(_portPairDriver.RedundancyIsActive ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }
    }
}
