/*
 * Builds the front panel's connected assigner and the network-facing functions around it. The base
 * constructor gets the remote server location, dictionary sizes read from the ini file, and nine
 * client connections. It also gets a full-block latency manager, but only when running on a
 * console or pretending to be on one. The constructor then wires an LED function to the meter
 * bridge controller connection and deprecates one function name. InsertAddin is called separately
 * and sets up the connectivity functions, the network adapter setup and the Project discovery
 * ports. The two dictionary size methods forward to the base class's IAssignerInternals
 * implementation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.DraneNo;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.FrontPanel.Shared.Helper;
using PRIRORA.NetworkAdapterSetup;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkSetupFunctions;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ProjectLib;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using NetAdapterId = PRIRORA.NetworkUtils.Platform.NetAdapterId;

namespace BroadcastFrontPanel
{
    /// <summary>
    /// Contains the assigner, all editors and the control surface for the Core Console
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantStringFormatCall")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    internal class FrontPanelAssigner : ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        #region Private fields

        /// <summary>
        /// Created in the constructor with a reference to this assigner, after the base constructor
        /// has finished.
        /// </summary>
        private readonly AssignerDictionarySizeManager rootLog;

        /// <summary>
        /// Backing field for ConnectivityFunctions. It stays null until InsertAddin runs.
        /// </summary>
        private FrontPanelConnectivityFunctions fontPosition;

        /// <summary>
        /// LED function that mirrors whether the meter bridge controller client is connected.
        /// ProcessOutline writes to it.
        /// </summary>
        private ReadonlyLedAssignerFunction idCollection;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public FrontPanelAssigner()
            : base(
                ServerLocation.Remote,
                ComponentType.FrontPanel,
                Singleton<HostNetworkInfo>.Instance,
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole) ? new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(AssignerLatencyMode.FullBlockModeEnabled) : null,
                true,
                true,
                true,
                new[]
                {
                    new ClientCreationInfo
                    {
                        // Each entry pairs a server location with the network component type
                        // expected there. This class later looks up the Project and
                        // CoreConsoleMeterBridgeController clients by their location.
                        ServerLocation = ServerLocation.Project,
                        ServerNetworkComponentType = NetworkComponentType.Project
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.Parham,
                        ServerNetworkComponentType = NetworkComponentType.QuickControlLabels
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.AudioServer,
                        ServerNetworkComponentType = NetworkComponentType.AudioServer
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.CoreConsoleMeterBridgeController,
                        ServerNetworkComponentType = NetworkComponentType.MeterBridgeController
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.HighMeterBridgeServer1,
                        ServerNetworkComponentType = NetworkComponentType.HighMeterBridgeServer1
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.HighMeterBridgeServer2,
                        ServerNetworkComponentType = NetworkComponentType.HighMeterBridgeServer2
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.HighMeterBridgeServer3,
                        ServerNetworkComponentType = NetworkComponentType.HighMeterBridgeServer3
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.HighMeterBridgeMover,
                        ServerNetworkComponentType = NetworkComponentType.HighMeterBridgeMover
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.WidgetServiceServer,
                        ServerNetworkComponentType = NetworkComponentType.WidgetServiceServer
                    }
                })
        {
            // Built after the base constructor, so the manager receives a fully constructed base
            // assigner.
            this.rootLog = new AssignerDictionarySizeManager(this);

            // setup a default display to act as a safeguard against assignment calls during
            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());

            EnablePciture();
            // KvmLockMode is deprecated before the LED function is created, on the global assigner
            // rather than through this instance.
            SelectLine();
            EnableFunction();
        }

        private void EnableFunction()
        {
            // The LED must exist before the ConnectionChanged handler is attached, because
            // ProcessOutline dereferences it without a null check.
            this.idCollection = new ReadonlyLedAssignerFunction(
                "MeterBridgeControllerIsSubscribed",
                AssignerRegularity.Programmatic,
                0,
                0,
                LedStatus.BooleanSingle);

            // If no client was created for this location, nothing is subscribed and this class
            // never updates the LED.
            var client = ClientForServerLocation(ServerLocation.CoreConsoleMeterBridgeController);
            if (client != null)
            {
                client.ConnectionChanged += ProcessOutline;
            }
        }

        private void ProcessOutline(object captionSet, PRIRORA.DraneNo.AssignerClient.ConnectionChangedEventArgs urlInitialized)
        {
            // A connected client turns the LED on, and a disconnected one turns it off.
            this.idCollection.SendToDisplays(urlInitialized.Connected ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        public void InsertAddin()
        {
            // The connectivity functions use the Project client, which is one of the clients
            // passed to the base constructor.
            this.ConnectivityFunctions = new FrontPanelConnectivityFunctions(
                ClientForServerLocation(ServerLocation.Project));

            // Only the primary Dante adapter is passed to the network setup.
            NetAdapterId[] adaptersToShowInGui =
                { NetAdapterId.DantePrimary, };
            new NetworkSetup(adaptersToShowInGui);
            new AdapterConfigurationChangeFunctions(null);

            // Registers the discovery port functions for the Project component type.
            FixedDiscoveryFunctions.AddDiscoverPortFunctions(NetworkComponentType.Project);
        }

        public FrontPanelConnectivityFunctions ConnectivityFunctions
        {
            // Returns null until InsertAddin has been called.
            get => this.fontPosition;
            private set => this.fontPosition = value;
        }

        private static void EnablePciture()
        {
        }

        private static void SelectLine()
        {
            PRIRORA.AssignerLib.Assigner.TheAssigner.DeprecateFunctionName("KvmLockMode");
        }

        #region Interfaces

        /// <summary>
        /// Returns the number of Control Dictionary entries so the assigner can allocate the correct amount of memory
        /// </summary>
        /// <returns>returns number</returns>
        public int GetControlDictionarySize()
        {
            // The cast reaches the explicit IAssignerInternals implementation, so this public
            // method does not call itself.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        /// <summary>
        /// Returns the number of Function Dictionary entries so the assigner can allocate the correct amount of memory
        /// </summary>
        /// <returns>returns number</returns>
        public int GetFunctionDictionarySize()
        {
            // Forwards through IAssignerInternals in the same way as GetControlDictionarySize.
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }

        #endregion
    }
}
