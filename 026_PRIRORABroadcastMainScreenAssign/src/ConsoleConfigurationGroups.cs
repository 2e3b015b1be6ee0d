/*
 * Builds the named controls and functions for a console configuration screen through two overrides
 * of the GroupBuilder hooks: one fills an LCD control group, the other a user function group. Each
 * group pairs sixteen fixed path-counter names with names generated from the shared firstLine
 * table, so adding an entry to that table extends both groups at once.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class ConsoleConfigurationGroups : GroupBuilder
    {
        public ConsoleConfigurationGroups ( )
            : base ( )
        {
        }

        /// <summary>
        /// Both builders read this table, and each entry yields two names per group, so the seven
        /// entries add fourteen names to each group.
        /// </summary>
        static readonly AssignerRegularity[ ] firstLine =
        {
            AssignerRegularity.Monitoring,
            AssignerRegularity.Download,
            AssignerRegularity.EQDownload,
            AssignerRegularity.Insert,
            AssignerRegularity.TakeCRoute37,
            AssignerRegularity.TakeCRoute56,
            AssignerRegularity.GPIDownload,
        };

        protected override void BuildControlGroups ( )
        {
            EnableComponent ( );
        }

        protected override void BuildFunctionGroups ( )
        {
            TestNetwork ( );
        }

        private void EnableComponent ( )
        {
            // The control group sits on the LCD under the Title regularity and holds the sixteen
            // fixed counter names followed by the fourteen generated ones, thirty in all.
            ControlGroup grpCounters = new ControlGroup ( "ConsoleConfigurationControls",
                AssignerRegularity.Title,
                0,
                0,
                AssignerControlLocation.LCD );

            grpCounters.AddControl ( "AllDspMaxPaths" );
            grpCounters.AddControl ( "AllDspNumPaths" );
            grpCounters.AddControl ( "AllInUseMaxPaths" );
            grpCounters.AddControl ( "AllInUseNumPaths" );
            grpCounters.AddControl ( "BusDspMaxPaths" );
            grpCounters.AddControl ( "BusDspNumPaths" );
            grpCounters.AddControl ( "BusInUseMaxPaths" );
            grpCounters.AddControl ( "BusInUseNumPaths" );
            grpCounters.AddControl ( "StemDspMaxPaths" );
            grpCounters.AddControl ( "StemDspNumPaths" );
            grpCounters.AddControl ( "StemInUseMaxPaths" );
            grpCounters.AddControl ( "StemInUseNumPaths" );
            grpCounters.AddControl ( "ListenBusDspMaxPaths" );
            grpCounters.AddControl ( "ListenBusDspNumPaths" );
            grpCounters.AddControl ( "ListenBusInUseMaxPaths" );
            grpCounters.AddControl ( "ListenBusInUseNumPaths" );

            // Adding a string to an enum value uses the member's name, so Monitoring gives
            // "MonitoringMaxDspSlaves" and "MonitoringMaxInUseSlaves".
            foreach ( AssignerRegularity a in firstLine ) {
                grpCounters.AddControl ( a + "MaxDspSlaves" );
                grpCounters.AddControl ( a + "MaxInUseSlaves" );
            }
        }

        private void TestNetwork ( )
        {
            // The function group takes no display location, and its fixed names use the Full and
            // PerStem prefixes where the control group uses All and Stem.
            FunctionGroup grpFunctionsUser = new FunctionGroup ( "ConsoleConfigurationFunctions",
                AssignerRegularity.UserFunctions,
                0,
                0 );

            grpFunctionsUser.AddFunction ( "FullDspMaxPaths" );
            grpFunctionsUser.AddFunction ( "FullDspNumPaths" );
            grpFunctionsUser.AddFunction ( "FullInUseMaxPaths" );
            grpFunctionsUser.AddFunction ( "FullInUseNumPaths" );
            grpFunctionsUser.AddFunction ( "BusDspMaxPaths" );
            grpFunctionsUser.AddFunction ( "BusDspNumPaths" );
            grpFunctionsUser.AddFunction ( "BusInUseMaxPaths" );
            grpFunctionsUser.AddFunction ( "BusInUseNumPaths" );
            grpFunctionsUser.AddFunction ( "PerStemMaxDspSlaves" );
            grpFunctionsUser.AddFunction ( "PerStemDspSlavesUsed" );
            grpFunctionsUser.AddFunction ( "PerStemMaxSlaves" );
            grpFunctionsUser.AddFunction ( "PerStemSlavesUsed" );
            grpFunctionsUser.AddFunction ( "ListenBusDspMaxPaths" );
            grpFunctionsUser.AddFunction ( "ListenBusDspNumPaths" );
            grpFunctionsUser.AddFunction ( "ListenBusInUseMaxPaths" );
            grpFunctionsUser.AddFunction ( "ListenBusInUseNumPaths" );

            // This loop walks the same table as the control loop, but the second name for each
            // entry ends in "MaxSlaves" rather than "MaxInUseSlaves", so Insert gives
            // "InsertMaxSlaves".
            foreach ( AssignerRegularity a in firstLine ) {
                grpFunctionsUser.AddFunction ( a + "MaxDspSlaves" );
                grpFunctionsUser.AddFunction ( a + "MaxSlaves" );
            }
        }
    }
}
