/*
 * Exposes a global TxBuffering request that follows whether a snapshot is being recalled, and
 * raises RequestedStateChanged only when that value flips.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Device.TxBuffering;
using PRIRORA.AudioServer.IO;

namespace BroadcastAudioServer
{
    [Export(typeof(IRequestsGlobalPriroraConMonTxBuffering))]
    internal sealed class GlobalTxBufferingRequester : IRequestsGlobalPriroraConMonTxBuffering
    {
        /// <summary>
        /// Only the recall-change handler sets this, so it reads false until the first recall
        /// notification arrives.
        /// </summary>
        private bool requestedState;

        private GlobalTxBufferingRequester()
        {
            SnapshotRecallStateReporter.SnapshotIsBeingRecalledChanged += new EventHandler(OnSnapshotIsBeingRecalledChanged);
        }

        public bool RequestedState
        {
            get { return requestedState; }
            private set
            {
                // Returning on an equal value stops repeated notifications carrying the same
                // recall state from raising RequestedStateChanged again.
                if (requestedState == value)
                {
                    return;
                }
                requestedState = value;
                OnRequestedStateChanged();
            }
        }

        public event EventHandler RequestedStateChanged;

        private void OnRequestedStateChanged()
        {
            RequestedStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSnapshotIsBeingRecalledChanged(object sender, EventArgs e)
        {
            RequestedState = SnapshotRecallStateReporter.SnapshotIsBeingRecalled;
        }
    }
}
