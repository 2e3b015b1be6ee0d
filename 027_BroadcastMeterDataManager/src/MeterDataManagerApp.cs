/*
 * Sets up a console application host: it adds its own settings after the base class's init
 * parameters. Those settings cover telnet access, the prompt and port, the network adapter
 * detection scope, the database discovery component type, start sequencer registration and memory
 * thresholds. It then appends two init steps to the main console init section. The forwarder step
 * comes before the assigner step because the assigner is built from the forwarder kept in a static
 * field.
 */
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.MeterDataManager;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.TalbeVik;

namespace BroadcastMeterDataManager
{
    class MeterDataManagerApp : PriroraConsoleApp
    {
        private static MeterDataForwarder meterDataForwarder;

        public MeterDataManagerApp()
        {

        }

        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();
            // AddLast puts both steps after whatever the base order already placed in this
            // section, and keeps them in call order.
            AddMeterDataInitElements(GetConsoleAppMainInitSection());
        }

        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();
            InitParameters.AddParameter("AddConsoleInitSections.HasTelnetAccessControl", true);
            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "MeterDataManager");
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2327);
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", true);
            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.All);
            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.MDM);
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastMeterDataManager");
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", false);
            // Each value is a long product, so 300L * 1024 * 1024 gives 314,572,800. The three
            // limits descend from maximum through high to normal.
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 300L * 1024 * 1024);
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 250L * 1024 * 1024);
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 200L * 1024 * 1024);
        }

        void AddMeterDataInitElements(InitSection initSection)
        {
            initSection.AddLast((IPerformsInit)CreateInitElement("Meter Data Forwarder", new InitElementImpl((initParams) =>
            {
                // The result is kept in a static field so InitAssigner can read it later; if this
                // step has not run, that field is still null.
                meterDataForwarder = new MeterDataForwarder();
            })));
            initSection.AddLast((IPerformsInit)CreateInitElement("Assigner", new InitElementImpl(InitAssigner)));
        }


        // Assignments
        void InitAssigner(InitParameters initParams)
        {
            // Hands the assigner the forwarder that the earlier init step created.
            Assigner = new MeterDataManagerAssigner(meterDataForwarder);
        }
    }
}
