using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace AudioEngine
{
    /// <summary>
    /// Links to the DSP to receive Dante expansion module MAC address notifications.
    /// </summary>
    internal class LiveDanteExpansionMacAddressPushHandler: IAnnouncesConnectedDeviceChanged
    {
        /// <summary>
        /// Index of the expansion device reported in announcements.
        /// </summary>
        private const int ExpansionDeviceIndex = 0;

        /// <summary>
        /// Severity trace source for this module.
        /// </summary>
        private static readonly SeverityTraceSource Source = new SeverityTraceSource("LiveDanteExpansionMacAddressPushHandler", SourceLevels.Information);

        /// <summary>
        /// Used by the outside world to get notified when a Dante expansion module MAC Address is available or changes.
        /// </summary>
        public event EventHandler<ConnectedDeviceEventArgs> ConnectedDeviceChanged;

        /// <summary>
        /// Constructor, receives a reference to a connection.
        /// </summary>
        /// <param name="dspConnections"><see cref="Connection"/> used.</param>
        public LiveDanteExpansionMacAddressPushHandler(DspConnections dspConnections)
        {
            // register a handler to receive 'Live Active Dante Expansion Network Address' notifications.
            dspConnections.RegisterMessageHandler((int)MessageCode.LiveActiveDanteExpExpansionNetworkAddress, OnMacAddressReceived);
        }

        /// <summary>
        /// Announces a newly received MAC Address.
        /// </summary>
        /// <param name="macAddress">Raw MAC address received from DSP.</param>
        private void AnnounceMacAddress(PhysicalAddress macAddress)
        {
            // Check if event has any subscribers
            ConnectedDeviceChanged?.Invoke(this, new ConnectedDeviceEventArgs(ExpansionDeviceIndex, macAddress));
        }

        /// <summary>
        /// Delegate called when the DSP reports the MAC address of the Dante expansion module.
        /// </summary>
        /// <param name="rxMessage">DSP RX message encapsulating the notification.</param>
        private void OnMacAddressReceived(RxMessage rxMessage)
        {
            // The address is read from the message before tracing and is announced as is, without
            // comparing it with an earlier value.
            PhysicalAddress m = rxMessage.GetPhysicalAddress();

            Source.TraceEvent(TraceEventType.Information, 0, "Received MAC Address: " + m.ToDisplayString() + " for Brooklyn module.");

            // Announcements always report device index 0, so subscribers cannot tell several
            // expansion modules apart through this handler.
            this.AnnounceMacAddress(m);
        }
    }
}
