using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.MeterDataServices;
using PRIRORA.MeterDataManager.Services;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.UtilsLib;
using MeterDataManager;

namespace PRIRORA.MeterDataManager
{
	// Manages PRIRORA.MeterDataServices.IRawMeterDataService, PRIRORA.MeterDataServices.IMeterDataForwarderService, and PRIRORA.MeterDataServices.IMeterDataDistributorService.
	public sealed class MeterDataEndpointServicesManager : Singleton<MeterDataEndpointServicesManager>
	{
		private MeterDataEndpointService[] endpointServices;
		private PRIRORA.NetworkServiceManagerLib.SingletonManagedService<PRIRORA.MeterDataServices.IRawMeterDataService> rawMeterDataManagedService;
		private PRIRORA.NetworkServiceManagerLib.SingletonManagedService<PRIRORA.MeterDataServices.IMeterDataForwarderService> forwarderManagedService;
		private PRIRORA.NetworkServiceManagerLib.SingletonManagedService<PRIRORA.MeterDataServices.IMeterDataDistributorService> distributorManagedService;
		private PRIRORA.MeterDataManager.Services.RawMeterDataService rawMeterDataService;
		private PRIRORA.MeterDataManager.Services.MeterDataForwarderService forwarderService;
		private MeterDataDistributorService distributorService;
		private static readonly Tabulator<(string Name,bool IsOpen,bool IsAvailable,string MeterDataEndpoints)> ServicesTable = new Tabulator<(string, bool, bool, string)>(
			new ColumnDefinition<(string, bool, bool, string)>("Name", x => x.Item1),
			new ColumnDefinition<(string, bool, bool, string)>("Is Open", x => x.Item2),
			new ColumnDefinition<(string, bool, bool, string)>("Is Available", x => x.Item3),
			new ColumnDefinition<(string, bool, bool, string)>("Meter data endpoints", x => x.Item4));

		internal event EventHandler<global::MeterDataManager.MeterDataEndpointsChangedEventArgs> MeterDataEndpointsChanged;
		internal event EventHandler ConfigurationChanged;
		/// <summary>
		/// This is false until the managed service has been created.
		/// </summary>
		internal bool RawMeterDataServiceOpen => rawMeterDataManagedService?.ServiceOpen ?? false;

		public MeterDataEndpointServicesManager()
		{
			// Order matters here. UpdateServices, reached from SubscribeToConnectivityMode, uses
			// the managed services, so they must be created first.
			CreateServices();
			SubscribeToConnectivityMode();
			AddCommands();
		}

		private void SubscribeToConnectivityMode()
		{

			Singleton<global::MeterDataManager.ConnectivityModeListener>.Instance.ConnectivityModeChanged += OnConnectivityModeChanged;
			UpdateServices();
		}

		/// <summary>
		/// The distributor is always opened. The forwarder is open only on Master or MasterStandby.
		/// The raw service also needs Standard connectivity mode. Master in Standard mode runs all
		/// three. Master in another mode runs distributor and forwarder. Other ranks run only the
		/// distributor. Services that no longer apply are closed. Repeated calls are harmless, and
		/// ConfigurationChanged fires on every call, even when nothing changed.
		/// </summary>
		private void UpdateServices()
		{
			if (!distributorManagedService.ServiceOpen)
				distributorManagedService.OpenService();

			// Master and standby: meter data forwarder service regardless of connectivity mode.
			MachineRank machineRank = NetworkGroupManager.Instance.GetMachineRank();
			bool mayDistributeData = machineRank == MachineRank.Master || machineRank == MachineRank.MasterStandby;
			bool raw = forwarderManagedService.ServiceOpen;
			if (mayDistributeData)
			{
				if (!raw)
				{
					forwarderManagedService.OpenService();
				}
			}
			else
			{
				if (raw)
				{
					forwarderManagedService.CloseService();
				}
			}

			// Master and standby: raw meter data service only with standard connectivity mode.
			bool masterOrMasterStandby = machineRank == MachineRank.Master || machineRank == MachineRank.MasterStandby;
			bool connectivityMode = Singleton<global::MeterDataManager.ConnectivityModeListener>.Instance.ConnectivityMode == ConnectivityMode.Standard;
			bool shouldBeRunning = masterOrMasterStandby && connectivityMode;
			bool running = rawMeterDataManagedService.ServiceOpen;
			if (shouldBeRunning)
			{
				if (!running)
				{
					rawMeterDataManagedService.OpenService();
				}
			}
			else
			{
				if (running)
				{
					rawMeterDataManagedService.CloseService();
				}
			}
			ConfigurationChanged?.Invoke(this, EventArgs.Empty);
		}

		private void CreateServices()
		{
			rawMeterDataService = new PRIRORA.MeterDataManager.Services.RawMeterDataService();
			forwarderService = new PRIRORA.MeterDataManager.Services.MeterDataForwarderService();
			distributorService = new MeterDataDistributorService();
			endpointServices = new MeterDataEndpointService[]
			{
				rawMeterDataService,
				forwarderService,
				distributorService,
			};
			foreach (var meterDataEndpointsService in endpointServices)
				meterDataEndpointsService.MeterDataEndpointsChanged += OnMeterDataEndpointsChanged;

			// Raw and forwarder services use TCP, which other machines can reach. The distributor
			// uses a named pipe, which is limited to the local machine.
			rawMeterDataManagedService = new PRIRORA.NetworkServiceManagerLib.SingletonManagedService<PRIRORA.MeterDataServices.IRawMeterDataService>(rawMeterDataService,
				new Binding[]
				{
					new NetTcpBinding
					{
						Security =
						{
							Mode = SecurityMode.None,
						}
					}
				});
			forwarderManagedService = new PRIRORA.NetworkServiceManagerLib.SingletonManagedService<PRIRORA.MeterDataServices.IMeterDataForwarderService>(forwarderService,
				new Binding[]
				{
					new NetTcpBinding
					{
						Security =
						{
							Mode = SecurityMode.None,
						}
					}
				});
			distributorManagedService = new PRIRORA.NetworkServiceManagerLib.SingletonManagedService<PRIRORA.MeterDataServices.IMeterDataDistributorService>(distributorService,
				new Binding[]
				{
					new NetNamedPipeBinding
					{
						Security =
						{
							Mode= NetNamedPipeSecurityMode.None
						}
					}
				});
		}

		private void OnMeterDataEndpointsChanged(
			object sender, EventArgs e)
		{
			// Any single service change republishes the union of all three services' endpoints.
			// Duplicates collapse into one entry.
			HashSet<string> meterDataEndpoints = endpointServices.SelectMany(x => x.EndpointsForMeterData).ToHashSet();
			MeterDataEndpointsChanged?.Invoke(this, new global::MeterDataManager.MeterDataEndpointsChangedEventArgs(meterDataEndpoints));
		}

		private void AddCommands()
		{
			CmdLevel servicesCmdLevel = new CmdLevel("Services", "Meter data endpoint services diagnostics");
			servicesCmdLevel.AddCmd(new Cmd("Show", "Show services", ShowServices));
			Singleton<Interp>.Instance.AddCmd(servicesCmdLevel);
		}

		private void ShowServices(UserArgumentValues
			args)
		{
			// Errors are printed to the console instead of escaping the command.
			try
			{
				(string Name,bool IsOpen,bool IsAvailable,string MeterDataEndpoints)[] services =
				{
					("RawMeterDataService", rawMeterDataManagedService.ServiceOpen, rawMeterDataManagedService.ServiceAvailable, string.Join(", ", rawMeterDataService.EndpointsForMeterData)),
					("MeterDataForwarderService", forwarderManagedService.ServiceOpen, forwarderManagedService.ServiceAvailable, string.Join(", ", forwarderService.EndpointsForMeterData)),
					("MeterDataDistributorService", distributorManagedService.ServiceOpen, distributorManagedService.ServiceAvailable, string.Join(", ", distributorService.EndpointsForMeterData)),
				};
				Console.WriteLine(ServicesTable.Tabulate(services, false));
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}


		private void OnConnectivityModeChanged(object
			sender, EventArgs
			e)
		{
			UpdateServices();
		}


	}
}
