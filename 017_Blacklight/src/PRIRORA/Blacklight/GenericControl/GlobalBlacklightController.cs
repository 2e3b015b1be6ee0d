/*
 * Gives the shared global controller that owns every Blacklight port controller. The constructor
 * builds net domains for each port index, has the drivers manager create all drivers from them,
 * and resolves each driver to a primary or secondary controller. It then registers console
 * commands. InitControl creates the global redundancy function and then initialises each port
 * controller. FinishGlobalControllerInit raises a static event and then applies configured device
 * types to the primary drivers only. Every driver exists before any controller is created, because
 * some controls need more than one port.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.ConsoleIO.Diagnostics;
using PRIRORA.Blacklight.GenericControl.Reporting;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl.Reporting;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;
using Options;

#endregion

namespace PRIRORA.Blacklight.GenericControl
{
    /// <summary>
    /// This class implements the global level controller for the Blacklight ports.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(GlobalController))]
    [Export]
    public  sealed class GlobalBlacklightController : GlobalController
    {
        /// <summary>
        /// The manager of the blacklight port drivers.
        /// </summary>
        private readonly BlacklightPortDriversManager blacklightPortDriversManager;
        /// <summary>
        /// Gives the MADI connectors of each port index when net domains are built.
        /// </summary>
        private readonly BlacklightIOProvider m_GlobalBlacklight;
        /// <summary>
        /// One controller per driver, in the order of AllBlacklightPortDrivers.
        /// </summary>
        private readonly global::Blacklight.GenericControl.BlacklightPortControllerBase[] blacklightPorts;

        /// <summary>
        /// The configured device types assigner.
        /// </summary>
        private readonly ConfiguredDeviceTypesApplier configuredDeviceTypesApplier;

        /// <summary>
        /// The root command level.
        /// </summary>
        private readonly IoCommandLevel iocommandLevel;

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalBlacklightController"/> class.
        /// </summary>
        [ImportingConstructor]
        private GlobalBlacklightController(BlacklightPortDriversManager blacklightPortDriversManager,
            BlacklightIOProvider blacklightIOProvider, DeviceManager deviceManager, ConfiguredDeviceTypesApplier configuredDeviceTypesApplier)
        {
            this.blacklightPortDriversManager = blacklightPortDriversManager;
            // Must be assigned before the networkPorts dictionary is built, because
            // CreatePortNetDomains reads it.
            m_GlobalBlacklight = blacklightIOProvider;

            // Create all ports. We need to do this prior to initting the controls because some controls may
            // need more than one port.
            Dictionary<int, BlacklightPortNetDomains> networkPorts = PortIndices.ToDictionary(i => i, CreatePortNetDomains);
            blacklightPortDriversManager.CreateAllBlacklightPortDrivers(networkPorts);

            // Relies on the drivers that the previous call created.
            this.blacklightPorts = CreatePortControllers(blacklightPortDriversManager.AllBlacklightPortDrivers, deviceManager);

            this.configuredDeviceTypesApplier = configuredDeviceTypesApplier;
            // Must be set before MakeCommands, which hangs every command under this level.
            iocommandLevel = Singleton<IoCommandLevel>.Instance;

            MakeCommands();
        }

        private static global::Blacklight.GenericControl.BlacklightPortControllerBase[] CreatePortControllers(
             IEnumerable<BlacklightPortDriver> blacklightPortDrivers, DeviceManager deviceManager)
        {
            // ToArray creates each controller once, eagerly, instead of again on each enumeration
            // of the deferred query.
            return blacklightPortDrivers
                 .Select(blacklightPortDriver => ResolvePortController(blacklightPortDriver, deviceManager))
                 .ToArray();
        }

        /// <summary>
        /// Resolve to actual classes from type.
        /// </summary>
        /// <param name="blacklightPortDriver">The blacklight port driver.</param>
        /// <param name="deviceManager">The device manager.</param>
        private static global::Blacklight.GenericControl.BlacklightPortControllerBase ResolvePortController(BlacklightPortDriver blacklightPortDriver, DeviceManager deviceManager)
        {
            PriroraAssert.Assert(blacklightPortDriver != null);
            PriroraAssert.Assert(deviceManager != null);

            // The regular depends only on IndexInRange, so a primary and a secondary driver with
            // the same index share one sample-rate status.
            int portRegular = AssignerRegularityHelper.ToRegular(AssignerRegularity.BlacklightPort, blacklightPortDriver.IndexInRange);
            var primaryPort = blacklightPortDriver as PrimaryBlacklightPortDriver;
            if (primaryPort != null)
            {
                // Assigned before the controller is constructed. The label differs between primary
                // and secondary ports, while the rate source is the same.
                primaryPort.PeripheralSampleRateProvider = new SampleRateStatusProvider(
                    AudioEngineLib.AudioEngine.Instance.GetActiveDspBlacklightDeviceDanteSampleRateStatus(portRegular), "Primary Blacklight Port");
                return new global::Blacklight.GenericControl.PrimaryPortController(primaryPort, deviceManager);
            }

            var secondaryPort = blacklightPortDriver as SecondaryBlacklightPortDriver;
            if (secondaryPort != null)
            {
                secondaryPort.PeripheralSampleRateProvider = new SampleRateStatusProvider(
                    AudioEngineLib.AudioEngine.Instance.GetActiveDspBlacklightDeviceDanteSampleRateStatus(portRegular), "Secondary Blacklight Port");
                // Unlike the primary controller, the secondary one is given no device manager.
                return new global::Blacklight.GenericControl.SecondaryPortController(secondaryPort);
            }
            // Raised for any driver that is neither primary nor secondary.
            throw new NotSupportedException();
        }


        /// <summary>
        /// A range of integer where each value represents an Blacklight port.
        /// Correspond to the <see cref="AssignerRegularity" /> on which they are used.
        /// </summary>
        private static IEnumerable<int> PortIndices
        {
            // For example, a maximum of 4 yields the port indices 0, 1, 2 and 3.
            get { return Enumerable.Range(0, AssignerRegularityHelper.Max(AssignerRegularity.BlacklightPort)); }
        }

        internal IEnumerable<global::Blacklight.GenericControl.BlacklightPortControllerBase> PrintAddin
        {
            get
            {
                PriroraAssert.Assert(blacklightPorts != null);

                return blacklightPorts;
            }
        }

        public override void InitControl()
        {
            base.InitControl();

            // Uses Global regularity with regular 0 and index 0, and is created before the port
            // controllers are initialised.
            new Functions.GlobalRedundancyEnabledStateFunction(
                 new FunctionId("GlobalRedundancyEnabledState", AssignerRegularity.Global, 0, 0),
                 blacklightPortDriversManager, true);

            // Init the child controllers
            foreach (var p in PrintAddin)
            {
                p.InitControl();
            }
        }

        protected override void FinishGlobalControllerInit()
        {
            base.FinishGlobalControllerInit();
            RaiseFinishGlobalBlacklightControllerInit();
            // The as-cast yields null for secondary drivers, and WhereNotNull drops them, so only
            // primary drivers are passed on.
            configuredDeviceTypesApplier.ApplyConfiguredDeviceTypesToPorts(PrintAddin
                .Select(o => o.SaveAddin as PrimaryBlacklightPortDriver).WhereNotNull());
        }

        /// <summary>
        /// Static, so subscribers need no instance; it is raised with a null sender.
        /// </summary>
        public static event EventHandler<EventArgs> FinishGlobalBlacklightControllerInit;

        private static void RaiseFinishGlobalBlacklightControllerInit()
        {
            // The null-conditional call does nothing when no handler is attached.
            FinishGlobalBlacklightControllerInit?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Creates an <see cref="BlacklightPortNetDomains"/> instance for the specified Blacklight port.
        /// </summary>
        /// <param name="portIndex">Index of the Blacklight port.</param>
        /// <returns>Created <see cref="BlacklightPortNetDomains" /> instance.</returns>
        private BlacklightPortNetDomains CreatePortNetDomains(int portIndex)
        {
            // Each MADI connector of the port is paired with its zero-based position among that
            // port's connectors.
            return new BlacklightPortNetDomains(
                m_GlobalBlacklight.GetMadiConnectors(portIndex).Select((o, i) =>
                    new MadiPortNetDomains(o, i)).ToArray());
        }

        /// <summary>
        /// Sets up the commands for the console.
        /// </summary>
        private void MakeCommands()
        {
            // Port mode commands exist only in the live family, while the list-ports command is
            // added in every family.
            if (Options.Options.IsLiveFamily)
                MakePortModeCommands();
            new global::Blacklight.GenericControl.ListPortsCommand(iocommandLevel.CmdLevel, PrintAddin);
        }

        /// <summary>
        /// Sets up the port mode commands for the console.
        /// </summary>
        private void MakePortModeCommands()
        {
            CmdInterp.CmdLevel mParent = iocommandLevel.CmdLevel;
            // Two sublevels are added under the root level, one for configured port modes and one
            // for physical port modes.
            var configuredBlacklightPortModeLevel = new CmdInterp.CmdLevel("BlacklightPortMode", "Commands relating to the Configured BlacklightPortMode.");
            mParent.AddCmd(configuredBlacklightPortModeLevel);

            var physicalBlacklightPortModeLevel = new CmdInterp.CmdLevel("PhysicalPortMode", "Commands relating to the PhysicalPortMode.");
            mParent.AddCmd(physicalBlacklightPortModeLevel);

            new global::Blacklight.GenericControl.ValidConfiguredPortModesCommand(configuredBlacklightPortModeLevel);
            new global::Blacklight.GenericControl.ConfiguredPortModesCommand(configuredBlacklightPortModeLevel, PrintAddin);
            new global::Blacklight.GenericControl.SetConfiguredPortModeCommand(configuredBlacklightPortModeLevel, PrintAddin);
            new global::Blacklight.GenericControl.ValidPhysicalPortModesCommand(physicalBlacklightPortModeLevel);
            new global::Blacklight.GenericControl.PhysicalPortModesCommand(physicalBlacklightPortModeLevel, PrintAddin);

            // Each command gets its sublevel, and all but the two valid-modes commands also get
            // the port controllers.
            new global::Blacklight.GenericControl.SetPhysicalPortModeCommand(physicalBlacklightPortModeLevel, PrintAddin);
        }
    }
}
