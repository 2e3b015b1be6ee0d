/*
 * Receives DSP messages of messaging class 89, reads a MAC address from each one, logs it and
 * raises ConnectedDeviceChanged with that address. The handler is registered in the constructor,
 * so messages may arrive as soon as construction returns; a message handled before anyone
 * subscribes is only logged.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace AudioEngine
{
    internal class LiveDanteExpansionMacAddressPushHandler : IAnnouncesConnectedDeviceChanged
    {
        private static readonly SeverityTraceSource s_severityTraceSource = new SeverityTraceSource("LiveDanteExpansionMacAddressPushHandler", SourceLevels.Information);
        /// <summary>
        /// Every event reports this connection number, whatever the message holds.
        /// </summary>
        private const int ConnectionNumber = 0;
        private const int ConsoleMacAddressMessagingClass = 89;

        public LiveDanteExpansionMacAddressPushHandler(DspConnections dspConnections)
        {
            dspConnections.RegisterHandler(ConsoleMacAddressMessagingClass, OnReceiveLiveExpansionMacAddress);
        }

        public event EventHandler<ConnectedDeviceEventArgs> ConnectedDeviceChanged;

        private void SendConnectedDeviceEvent(PhysicalAddress physicalAddress)
        {
            // With no subscribers the null-conditional call skips the event without error.
            ConnectedDeviceChanged?.Invoke(this, new ConnectedDeviceEventArgs(ConnectionNumber, physicalAddress));
        }

        private void OnReceiveLiveExpansionMacAddress(RxMessage message)
        {
            // The address is read from the start of the message body.
            PhysicalAddress physicalAddress = PhysicalAddressExtensions.ReadPhysicalAddress(message);
            s_severityTraceSource.TraceEvent(TraceEventType.Information, ConnectionNumber, "Received MAC Address: " + physicalAddress.ToColonSeparatedString() + " for Brooklyn module.");
            SendConnectedDeviceEvent(physicalAddress);
        }
    }
}
