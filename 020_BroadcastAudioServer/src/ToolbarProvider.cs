/*
 * Requests global transmit buffering exactly while a snapshot is being recalled, by copying the
 * recall reporter's flag into RequestedState. The private setter raises RequestedStateChanged only
 * when the value actually flips.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.AudioServer.IO;
using PRIRORA.WelveZo.Device.TxBuffering;

namespace BroadcastAudioServer
{
    [Export(typeof(IRequestsGlobalPriroraConMonTxBuffering))]
    internal sealed class ToolbarProvider : IRequestsGlobalPriroraConMonTxBuffering
    {
        public bool RequestedState
        {
            get { return _requestedState; }
            private set
            {
                // Repeated notifications carrying the same value raise no event.
                if (_requestedState == value) return;
                _requestedState = value;
                OnRequestedStateChanged();
            }
        }

        public event EventHandler RequestedStateChanged;

        private bool _requestedState;

        private ToolbarProvider()
        {
            SnapshotRecallStateReporter.SnapshotIsBeingRecalledChanged += SnapshotRecallStateReporterOnSnapshotIsBeingRecalledChanged;
        }

        private void OnRequestedStateChanged()
        {
            RequestedStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SnapshotRecallStateReporterOnSnapshotIsBeingRecalledChanged(object sender, EventArgs eventArgs)
        {
            // The state starts false and follows the reporter only after its first change event,
            // so a recall already running at construction is not reflected until then.
            RequestedState = SnapshotRecallStateReporter.SnapshotIsBeingRecalled;
        }
    }
}
