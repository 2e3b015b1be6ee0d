using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    /// <summary>
    /// A class to manage configuration of the software-defined routing with the Engine.
    /// </summary>
    public class ImageQueue : Singleton<ImageQueue>
    {
        /// <summary>
        /// The trace source.
        /// </summary>
        static private readonly SeverityTraceSource trace = new SeverityTraceSource("EngineConfigManager", SourceLevels.Information);

        /// <summary>
        /// The command configuration level.
        /// </summary>
        static private readonly CmdLevel commandLevel = new CmdLevel("EngineConfiguration", @"Commands relating to the configuration of the TEngine.");

        /// <summary>
        /// The global redundancy enabled state control.
        /// </summary>
        private readonly EventAssignerControl redundancyControl;

        /// <summary>
        /// Whether no ports are configured for split mode.
        /// </summary>
        private readonly bool noSplitModePorts;

        static ImageQueue()
        {
            // Registered once per type, so the commands appear under a single level even if the
            // singleton is rebuilt.
            Singleton<Interp>.Instance.AddCmd(commandLevel);
            commandLevel.AddCmd(SplitModeCommand.Command);
            commandLevel.AddCmd(LocalIoFittedCommand.Command);
        }

        public ImageQueue()
        {
            GlobalConfiguration globalConfiguration = HcDevicesConfigurationProvider.GlobalConfiguration;

            // A set removes duplicates; a port listed in two pairs is counted once.
            HashSet<int> configuredPorts = new HashSet<int>();
            foreach (var splitModePortPair in globalConfiguration.SplitModePortPairs)
            {
                configuredPorts.Add(splitModePortPair.Port1);
                configuredPorts.Add(splitModePortPair.Port2);
            }
            // True when the configuration has no pairs or every pair is empty of ports; read once,
            // so later changes made through ConfigureSplitMode do not alter it.
            noSplitModePorts = !configuredPorts.Any();

            redundancyControl = new EventAssignerControl(new ControlId("GlobalRedundancy", AssignerRegularity.Global));
            // The control must be assigned before SendRedundancyState, or the first state sent has
            // nowhere to go.
            Assigner.TheAssigner.AssignById(redundancyControl, new FunctionId("GlobalRedundancyEnabledState", AssignerRegularity.Global), AssignerFunctionLocation.McpTouchScreen);

            SendRedundancyState();
            new DisplayOnlyBoolAssignerFunction("LocalIoFitted", AssignerRegularity.Global, 0, 0).SendToDisplays(new BoolValueEventArgs(globalConfiguration.IsLocalIOFitted));

            // Every HC port is told its split mode state, true only for ports named in a
            // configured pair.
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.HcPort))
            {
                new ReadonlyBoolAssignerFunction("HcSplitMode", AssignerRegularity.HcPort, regular)
                    .SendValue(configuredPorts.Contains(regular));
            }

            MonitorSignalLock();
        }

        /// <summary>
        /// Subscribes to the signal lock state of the main and backup DSP core ports.
        /// </summary>
        private void MonitorSignalLock()
        {
            // Example names: "MainDspCore.BlacklightPortSignalLock" and
            // "BackupDspCore.BlacklightPortSignalLock".
            string[] deviceSubstrings = {
                                            "MainDspCore" + ".",
                                            "BackupDspCore" + "."
                                        };

            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.HcPort))
            {
                foreach (string deviceSubstring in deviceSubstrings)
                {
                    // Each device has two signal lock entries per port, at index 0 and 1.
                    for (int index = 0; index < 2; index++)
                    {
                        string variable = deviceSubstring + "BlacklightPortSignalLock";
                        var control = new EventAssignerControl(new ControlId(variable, AssignerRegularity.HcPort, regular, index));
                        Assigner.TheAssigner.AssignById(control, new FunctionId(variable, AssignerRegularity.HcPort, regular, index), AssignerFunctionLocation.McpTouchScreen);
                        control.DisplayChanged += OnSignalLockChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Callback from assigner when the signal lock state of a port changes.
        /// </summary>
        /// <param name="sender"> The event sender. </param>
        /// <param name="eventArgs"> The event arguments. </param>
        private void OnSignalLockChanged(object sender, ValueEventArgs eventArgs)
        {
            var args = eventArgs as LedValueEventArgs;
            // Only a red lock LED resends the redundancy state; any other value is traced as
            // unexpected.
            if (args != null && args.LedStatus == LedStatus.Red)
            {
                SendRedundancyState();
                return;
            }

            trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Received unexpected args: {0}", eventArgs));
        }

        /// <summary>
        /// Sends the global redundancy state: enabled when no ports are in split mode,
        /// otherwise enabled and then disabled again.
        /// </summary>
        private void SendRedundancyState()
        {
            if (noSplitModePorts)
            {
                // With no split ports this sends true.
                redundancyControl.Send(new BoolValueEventArgs(noSplitModePorts));
            }
            else
            {
                // With split ports this sends true and then false, so displays see a change and
                // end on disabled.
                redundancyControl.Send(new BoolValueEventArgs(!noSplitModePorts));
                redundancyControl.Send(new BoolValueEventArgs(noSplitModePorts));
            }
        }

        /// <summary>
        /// Configures whether to set or unset split mode on the given ports, provided the given ports are
        /// valid, adjacent and in ascending order.
        /// </summary>
        internal bool ConfigureSplitMode(int port1, int port2, bool set)
        {
            // Invalid ports return false before the configuration is read or changed.
            if (!ArePortsValid(port1, port2))
                return false;

            SplitModePortPair portPair = new SplitModePortPair(port1, port2);

            SplitModePortPair[] currentPairs = HcDevicesConfigurationProvider.GlobalConfiguration.SplitModePortPairs;
            if (set)
                return AddSplitModePair(portPair, currentPairs);
            return RemoveSplitModePair(portPair, currentPairs);
        }

        /// <summary>
        /// Joins the two ports with splitmode.
        /// </summary>
        /// <param name="portPair"> The port pair. </param>
        /// <param name="currentPairs"> The current split mode port pair configuration. </param>
        private bool AddSplitModePair(SplitModePortPair portPair, SplitModePortPair[] currentPairs)
        {
            // If already set up just return.
            if (currentPairs != null && currentPairs.Contains(portPair))
                return true;

            List<SplitModePortPair> newValues = currentPairs != null ? currentPairs.ToList() : null;
            if (newValues == null)
                newValues = new List<SplitModePortPair>();

            newValues.Add(portPair);

            // Stored sorted by the first port, so listings show pairs in port order.
            HcDevicesConfigurationProvider.GlobalConfiguration.UpdateSplitModePortPairs(newValues.OrderBy(pair => pair.Port1).ToArray());
            return true;
        }

        /// <summary>
        /// Unjoins the given port pair from split mode.
        /// </summary>
        /// <param name="portPair"> The port pair to unjoin. </param>
        /// <param name="currentPairs"> The current split mode configuration. </param>
        private bool RemoveSplitModePair(SplitModePortPair portPair, SplitModePortPair[] currentPairs)
        {
            // Removing a pair that is not present counts as success and leaves the configuration
            // untouched.
            if (!currentPairs.Contains(portPair))
                return true;

            IEnumerable<SplitModePortPair> enabled = currentPairs.Where(pair => !pair.Equals(portPair));

            HcDevicesConfigurationProvider.GlobalConfiguration.UpdateSplitModePortPairs(enabled.OrderBy(pair => pair.Port1).ToArray());

            return true;
        }

        /// <summary>
        /// Gets the configured split mode port pairs.
        /// </summary>
        public SplitModePortPair[] ResolveDrive()
        {
            return HcDevicesConfigurationProvider.GlobalConfiguration.SplitModePortPairs;
        }

        /// <summary>
        /// Make sure the inputs are valid.
        /// </summary>
        private bool ArePortsValid(int port1, int port2)
        {
            if (!AssignerRegularityHelper.IsRegularValid(AssignerRegularity.HcPort, port1) || !AssignerRegularityHelper.IsRegularValid(AssignerRegularity.HcPort, port2))
                return false;

            // The first port must be odd and the second directly after it: 3 and 4 pass, 2 and 3
            // or 3 and 5 fail.
            if (port1 % 2 == 0)
                return false;

            if (port2 != port1 + 1)
                return false;

            return true;
        }

        /// <summary>
        /// Provides whether local IO is fitted.
        /// </summary>
        public bool PublishStore()
        {
            return HcDevicesConfigurationProvider.GlobalConfiguration.IsLocalIOFitted;
        }

        /// <summary>
        /// Configures whether local IO is fitted.
        /// </summary>
        public void FreeConfig(bool valuesDisposed)
        {
            HcDevicesConfigurationProvider.GlobalConfiguration.SetIsLocalIoFitted(valuesDisposed);
        }
    }
}
