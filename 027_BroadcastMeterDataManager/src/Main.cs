/*
 * Sets up the meter data manager console application by overriding the init hooks of
 * PriroraConsoleApp. ConfigureInitParameters stores keyed settings, each key naming an init step
 * and its setting, for telnet, adapter detection, database discovery, start sequencer registration
 * and memory limits. ConfigureInitOrder keeps the base order and then appends three steps:
 * creating the assigner, fetching the clients manager singleton, and applying network group
 * settings.
 */
using PRIRORA.AssignerLib;
using PRIRORA.MeterDataManager;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;


namespace BroadcastMeterDataManager
{
    internal class MeterDataManagerApp : PriroraConsoleApp
    {
        public MeterDataManagerApp()
        {
        }

        protected override void ConfigureInitOrder()
        {
            // The base order is set up first, and this app's steps are then appended to the main
            // section.
            base.ConfigureInitOrder();

            AddMainInitElements(GetConsoleAppMainInitSection());
        }

        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();

            InitParameters.AddParameter("AddConsoleInitSections.HasTelnetAccessControl", true);

            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "MeterDataManager");
            // The telnet step gets the prompt text, port 2327 and a flag to also read from the
            // console.
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2327);
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", true);

            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.Any);

            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType",
                                          NetworkComponentType.MeterDataManagerService);

            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastMeterDataManager");
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", false);

            // Shifting left by 20 multiplies by 1,048,576, so 300L<<20 is 314,572,800; the three
            // limits are 300, 250 and 200 times that unit, in descending order, and the long
            // suffix keeps the arithmetic 64-bit.
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 300L<<20);
            InitParameters.AddParameter("GarbageTest.HighMemoryUse",    250L<<20);
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse",  200L<<20);
        }

        /// <summary>
        /// AddLast keeps the listed order, so these three elements come after whatever the section
        /// already holds, with the assigner first.
        /// </summary>
        private void AddMainInitElements(InitSection section)
        {
            section.AddLast(CreateInitElement("Assigner", CreateAssigner));

            section.AddLast(CreateInitElement("MeterDataServiceClientsManager", parameters =>
                                                                              {
                                                                                  MeterDataServiceClientsManager clientsManager =
                                                                                      Singleton<MeterDataServiceClientsManager>.Instance;
                                                                              }));

            section.AddLast(CreateInitElement("Configure Network Group Settings", ConfigureNetworkGroupSettings));
        }

        /// <summary>
        /// Network group resolution for this service covers DataServer and TempestProcessingServer
        /// machines.
        /// </summary>
        private void ConfigureNetworkGroupSettings(InitParameters parameters)
        {
            NetworkConnectionManager.Instance.
                SetResolveComponentUsingNetworkGroup(NetworkComponentType.MeterDataManagerService,
                                                     new[] { MachineRank.DataServer, MachineRank.TempestProcessingServer });

            // Only machines of those two ranks call SetEndpointMaster, pairing this service with
            // the meter data storage service.
            if (NetworkGroupManager.Instance.GetMachineRank() == MachineRank.DataServer ||
                NetworkGroupManager.Instance.GetMachineRank() == MachineRank.TempestProcessingServer)
            {
                NetworkConnectionManager.Instance.SetEndpointMaster(NetworkComponentType.MeterDataManagerService,
                                                                    NetworkComponentType.MeterDataStorageService);
            }
        }

        /// <summary>
        /// Fills the inherited Assigner property with a new MeterDataManagerAssigner.
        /// </summary>
        private void CreateAssigner(InitParameters parameters)
        {
            Assigner = new MeterDataManagerAssigner();
        }
    }

    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
