/*
 * Creates a connected assigner for a Windows panel at the loopback location. Its dictionary sizes
 * are read from an ini file, and it uses a rigid latency manager only when the process is on a
 * console or pretends to be. It also registers clients for nine server locations. The constructor
 * then builds the size manager, sets a status-bar default message display, deprecates one function
 * name and ties an LED function to the tunnel client's connection state. ResolveDirectory is a
 * separate public step that builds the connectivity functions and network setup objects.
 */
namespace BroadcastFrontPanel
{
	using System.Diagnostics.CodeAnalysis;
	using PRIRORA.AssignerLib;
	using PRIRORA.AssignerNetworked;
	using PRIRORA.ConnectivityDiscoveryLib;
	using PRIRORA.NetworkAdapterSetup;
	using PRIRORA.NetworkDatabaseLib;
	using PRIRORA.NetworkSetupFunctions;
	using PRIRORA.NetworkTypes;
	using PRIRORA.NetworkUtils;
	using PRIRORA.NetworkUtils.Platform;
	using PRIRORA.ProjectLib;
	using PRIRORA.TalbeVik;
	using PRIRORA.TempestUtils;
	using PRIRORA.UtilsLib;

	internal class ImageLoader : ConnectedAssigner, IReportsAssignerDictionarySizes
	{
		/// <summary>
		/// This LED function reports whether the tunnel protocol client is connected. It is
		/// assigned in CopyResource during construction.
		/// </summary>
		private ReadonlyLedAssignerFunction lockAvailable;

		/// <summary>
		/// This manager is built in the constructor with this assigner passed in, after the base
		/// constructor has run.
		/// </summary>
		private readonly AssignerDictionarySizeManager captionList;
		

		public ImageLoader()
			: base(ServerLocation.Loopback,
			       ComponentType.WindowsPanel,
			       Singleton<HostNetworkInfo>.Instance,
			       AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
			       AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
			       ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole ? new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(AssignerLatencyMode.Rigid) : null,
			       true, true, true,
			       new[]
				       {
					       new ClientCreationInfo
						       {
							       // Each entry pairs a server location with the network component
							       // type of the server found there. CopyResource and
							       // ResolveDirectory later fetch clients by these locations.
							       ServerLocation = ServerLocation.MainScreenWindowsPanel,
							       ServerNetworkComponentType = NetworkComponentType.BroadcastMainScreenWindowsPanel
						       },
					       new ClientCreationInfo
						       {
							       ServerLocation = ServerLocation.RemoteControlVirtualPanel,
							       ServerNetworkComponentType = NetworkComponentType.BroadcastRemoteScreen
						       },
					       new ClientCreationInfo
						       {
							       ServerLocation = ServerLocation.LinkAssignerProtocolPanel,
							       ServerNetworkComponentType = NetworkComponentType.PriroraLinkProtocolPanel
						       },
					       new ClientCreationInfo
						       {
							       ServerLocation = ServerLocation.TunnelAssignerProtocolPanel,
							       ServerNetworkComponentType = NetworkComponentType.CrosspointControllerServer
						       },
					       new ClientCreationInfo
						       {
							       ServerLocation = ServerLocation.MainScreenWindowsPanelUserInterface,
							       ServerNetworkComponentType = NetworkComponentType.MainScreenServerWindowsPanelUserInterface
						       },
					       new ClientCreationInfo
						       {
							       ServerLocation = ServerLocation.EffectPanelUserInterface,
							       ServerNetworkComponentType = NetworkComponentType.EffectsServerWindowsPanelUserInterface
						       },
					       new ClientCreationInfo
						       {
							       ServerLocation = ServerLocation.RemoteControlScreenUserInterface,
							       ServerNetworkComponentType = NetworkComponentType.RemoteControlScreenServerWindowsPanelUserInterface
						       },
					       new ClientCreationInfo
						       {
							       ServerLocation = ServerLocation.ProjectAccessServerPanel,
							       ServerNetworkComponentType = NetworkComponentType.ProjectAccessServer
						       },
					       new ClientCreationInfo
						       {
							       ServerLocation = ServerLocation.AssignerPanel,
							       ServerNetworkComponentType = NetworkComponentType.AssignerServer
						       }
				       })
		{
			this.captionList = new AssignerDictionarySizeManager(this);
			
			// The steps run in this order: the default display is set first, then the function
			// name is deprecated, then the LED wiring is done.
			AssignerControl.SetDefaultDefaultMessageDisplay(new PRIRORA.StatusBarLib.StatusBarMessageDisplay());
			BatchBuildDomain();
			RegisterForm();
			this.CopyResource();
		}

		private void CopyResource()
		{
			// The LED function is created before the handler is attached, so the handler never
			// sees a null field.
			this.lockAvailable = new ReadonlyLedAssignerFunction("MeterBridgeControllerIsSubscribed",
			                                                     AssignerRegularity.NonVolatileScheduled, 0, 0);
			
			PRIRORA.DraneNo.AssignerClient tunnelClient = this.ClientForServerLocation(ServerLocation.TunnelAssignerProtocolPanel);
			// If no client exists for the tunnel location, no handler is attached and this LED is
			// never updated here.
			if (tunnelClient != null)
			{
				tunnelClient.ConnectionChanged += this.RemoveEmulator;
			}
		}

		private void RemoveEmulator(object valuesDisposed, PRIRORA.DraneNo.AssignerClient.ConnectionChangedEventArgs currentPath)
		{
			// A connected state sends On and a disconnected state sends Off. For example,
			// Connected true sends LedValueEventArgs.On.
			this.lockAvailable.SendToDisplays(currentPath.Connected ? LedValueEventArgs.On : LedValueEventArgs.Off);
		}
		
		public void ResolveDirectory()
		{
			// ConnectivityFunctions stays null until this method runs. It is bound to whatever
			// client the main-screen location yields.
			this.ConnectivityFunctions = new FrontPanelConnectivityFunctions(this.ClientForServerLocation(ServerLocation.MainScreenWindowsPanel));

			// Neither of the two objects constructed here is stored in a field or local variable.
			new NetworkSetup(new[]
				{
					NetAdapterId.FrontPanelNetwork
				});
			new AdapterConfigurationChangeFunctions("FrontPanel");

			// This registers discovery port functions for the broadcast main-screen Windows panel
			// component type.
			FixedDiscoveryFunctions.AddDiscoverPortFunctions(NetworkComponentType.BroadcastMainScreenWindowsPanel);
		}

		public FrontPanelConnectivityFunctions ConnectivityFunctions { get; private set; }

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification =
			"Only done for timing, db built only needed in Platform before ShowWindow hit")]
		private static void BatchBuildDomain()
		{
		}

		private static void RegisterForm()
		{
			// This marks the KvmLockMode function name as deprecated on the shared assigner
			// instance.
			Assigner.TheAssigner.DeprecateFunctionName("KvmLockMode");
		}

		/// <summary>
		/// Both size getters cast this to IAssignerInternals and return that interface's result.
		/// This exposes the sizes through IReportsAssignerDictionarySizes.
		/// </summary>
		public int GetControlDictionarySize()
		{
			return ((IAssignerInternals)this).GetControlDictionarySize();
		}

		public int GetFunctionDictionarySize()
		{
			return ((IAssignerInternals)this).GetFunctionDictionarySize();
		}
	}
}
