/*
 * Keeps one input route for a connected output and sends it to the connections as a message
 * carrying the connected slot index and the route. Route changes and sends all run under
 * routeLock. Nothing is sent while unconnected, and after a connection reconfiguration a
 * non-silence route is resent.
 */
using PRIRORA.AudioEngineLib;
using PRIRORA.DspIO;
using PRIRORA.Severity;

namespace AudioEngine
{
    sealed class OptionsEventArgs : CoreOutput
    {
        readonly DspConnections connections;
        readonly object routeLock = new object();
        int inputRoute = FixedRoutes.SILENCE;

        internal OptionsEventArgs(DspConnections connections, int instanceId)
            : base(instanceId)
        {
            this.connections = connections;
            base.Connect(instanceId);
        }

        public override int InputRoute
        {
            get { return inputRoute; }
            // Only code in this class can assign the route, so from outside ResetInputRoute is the
            // way in, and it only sets silence.
            protected /* See ResetInputRoute */ set
            {
                lock (routeLock)
                {
                    inputRoute = value;
                    ExitOptions(connections);
                }
            }
        }

        public override bool ResetInputRoute()
        {
            InputRoute = FixedRoutes.SILENCE;
            return true;
        }

        private void ExitOptions(ISendsToConnections target)
        {
            if (!base.IsConnected)
            {
                return;
            }
            TxMessage txMessage = TxMessage.Allocate(102, 128);
            txMessage.AddInt(base.ConnectedSlotIndex);
            txMessage.AddInt(inputRoute);
            target.SendMessage(txMessage, false);
        }

        /// <summary>
        /// Resends the current route to a target the caller chooses instead of the stored
        /// connections, under the same lock.
        /// </summary>
        public void ResolveDevice(ISendsToConnections target)
        {
            lock (routeLock)
            {
                ExitOptions(target);
            }
        }

        protected override void HandleConnectionConfigurationChanged()
        {
            base.HandleConnectionConfigurationChanged();
            lock (routeLock)
            {
                if (base.IsConnected && inputRoute != FixedRoutes.SILENCE)
                {
                    ExitOptions(connections);
                }
            }
        }
    }
}
