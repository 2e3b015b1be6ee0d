/*
 * Owns the UDP and TCP clients on the Net2 adapter together with the TSL UMD functions and
 * diagnostics. Initialise routes packets from both clients to the same message handler and waits
 * for console storage to load from file before choosing a transport. SetProtocol then enables UDP
 * receiving when given false, or initialises TCP when given true; only its first call has any
 * effect.
 */
using System;
using System.Net.Configuration;
using PRIRORA.TslUmd.Diagnostics;
using PRIRORA.TslUmd.Functions;
using PRIRORA.Severity;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.Labelling;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

namespace PRIRORA.TslUmd
{
    public static class TslUmdManager
    {
        public static PriroraUdpClient UdpClient { get; } = new PriroraUdpClient(adapterConfig: Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.Net2), description: "TSL UMD UDP Listener");

        public static TslUmdTcpClient TcpClient { get; } = new TslUmdTcpClient(Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.Net2), "TSL UMD TCP Listener");

        internal static TslUmdFunctions Functions { get; } = new TslUmdFunctions();

        internal static TslUmdDiagnostics Diagnostics { get; } = new TslUmdDiagnostics();

        /// <summary>
        /// The storage event subscription made here is what later applies the saved protocol, so
        /// Initialise has to run for the event path to call SetProtocol.
        /// </summary>
        public static void Initialise()
        {
            Functions.Initialise();

            UdpClient.SetReceivedPacketHandler(TslUmdMessageHandler.MessageHandler);
            TcpClient.SetReceivedPacketHandler(TslUmdMessageHandler.MessageHandler);

            Diagnostics.Initialise();

            ConsoleStorageGenericStorage.InitialisedFromFile += ConsoleStorageInitialisedFromFileEventHandler;
        }

        /// <summary>
        /// The first call wins; any later call, including one from the storage event, returns
        /// without changing the transport.
        /// </summary>
        public static void SetProtocol(bool protocol)
        {
            if (s_isProtocolSet)
            {
                return;
            }

            if (protocol== false)
            {
                UdpClient.ReceiveEnabled = true;
            }
            else
            {
                TcpClient.Init();
            }

            s_isProtocolSet = true;
        }

        private static void ConsoleStorageInitialisedFromFileEventHandler(object sender, EventArgs e)
        {
            // Unsubscribing first means a later reload from file cannot switch the transport
            // again.
            ConsoleStorageGenericStorage.InitialisedFromFile -= ConsoleStorageInitialisedFromFileEventHandler;

            SetProtocol(Functions.TslUmdProtocolSettingFunction.GetProtocol());
        }

        private static bool s_isProtocolSet = false;
    }
}
