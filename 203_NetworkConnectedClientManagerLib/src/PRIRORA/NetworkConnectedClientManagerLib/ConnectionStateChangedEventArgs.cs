using System;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>A managed client connected, or lost its connection (Faulted when it was not closed on purpose).</summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(bool connected, bool faulted)
        {
            Connected = connected;
            Faulted = faulted;
        }

        public bool Connected { get; }

        public bool Faulted { get; }

        public override string ToString()
        {
            return Connected ? "Connected" : Faulted ? "Disconnected (faulted)" : "Disconnected";
        }
    }
}
