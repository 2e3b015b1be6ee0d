/*
 * Holds engine-wide HC device settings: which pairs of Blacklight ports run in split mode, and
 * whether local IO is fitted. The static constructor registers an EngineConfiguration command
 * level whose two console commands call back into the singleton instance. The instance constructor
 * reads the global configuration once. It publishes the global redundancy state, the local IO
 * fitted flag and a per-port split-mode flag, and registers signal lock controls whose LED On
 * events republish the redundancy state. CloneDevice validates a port pair and then adds it to, or
 * removes it from, the stored split-mode list, which is kept sorted by Port1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.Severity;

namespace BroadcastAudioServer
{
    // 005 also declares a namespace Assigner.
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Manages general engine configuration such as HC device split mode.
    /// </summary>
    public class EngineConfigManager : Singleton<EngineConfigManager>
    {
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("EngineConfigManager", SourceLevels.Information);
        private static readonly CmdLevel EngineConfigurationCommands;
        private readonly EventAssignerControl _globalRedundancyControl;
        private readonly bool _globalRedundancyEnabled;

        /// <summary>
        /// Static ctor - registers commands.
        /// </summary>
        static EngineConfigManager()
        {
            // Both commands below belong to this level, which is added to the shared interpreter
            // before they are attached.
            EngineConfigurationCommands = new CmdLevel("EngineConfiguration", "Commands relating to the configuration of the TEngine.");

            Singleton<Interp>.Instance.AddCmd(EngineConfigurationCommands);

            EngineConfigurationCommands.AddCmd(SplitModeCommands.FormatPciture);
            EngineConfigurationCommands.AddCmd(LocalIoFittedCommands.DeleteImage);
        }

#region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public EngineConfigManager()
        {
            GlobalConfiguration globalConfiguration = HcDevicesConfigurationProvider.GlobalConfiguration;


            // A set, so a port listed in more than one pair is counted once.
            HashSet<int> splitModeAvailableForPorts = new HashSet<int>();
            foreach (SplitModePortPair splitModePair in globalConfiguration.SplitModePortPairs)
            {
                splitModeAvailableForPorts.Add(splitModePair.Port1);
                splitModeAvailableForPorts.Add(splitModePair.Port2);
            }
            // Redundancy is enabled only when no split-mode pair exists; the value is computed
            // once here, and later CloneDevice changes to the pairs do not update it.
            _globalRedundancyEnabled = !splitModeAvailableForPorts.Any();

            _globalRedundancyControl = new EventAssignerControl(new ControlId("GlobalRedundancy", AssignerRegularity.Global));
            // Binds the control to the global GlobalRedundancyEnabledState function so that
            // NotifyChangeListeners' sends reach it.
            Assigner.TheAssigner.AssignById(_globalRedundancyControl, new FunctionId("GlobalRedundancyEnabledState", AssignerRegularity.Global), AssignerFunctionLocation.Local);

            NotifyChangeListeners();

            // Local IO fitted is readonly because it is not changed during runtime.
            DisplayOnlyBoolAssignerFunction localIoFittedFunction = new DisplayOnlyBoolAssignerFunction("LocalIoFitted", AssignerRegularity.Global, 0, 0);
            // Sent once at startup; DisplayOnlyBoolAssignerFunction ignores input, so the value cannot be changed
            // from the UI.
            localIoFittedFunction.SendToDisplays(new BoolValueEventArgs(globalConfiguration.IsLocalIOFitted));

            // Each BlacklightPort index gets a readonly HcSplitMode value that is true only if the
            // port is in some pair; pairs (1,2) and (5,6) give true for ports 1, 2, 5 and 6 and
            // false for all others.
            foreach (int port in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BlacklightPort))
            {
                new ReadonlyBoolAssignerFunction("HcSplitMode", AssignerRegularity.BlacklightPort, port, 0, BoolValueEventArgs.False).SendValue(splitModeAvailableForPorts.Contains(port));
            }

            RegisterSignalLockControls();
        }

        /// <summary>
        /// Creates four controls per Blacklight port: the Main and Backup DSP roots, each with
        /// local indices 0 and 1, all routing display changes to controlOnDisplayChanged.
        /// </summary>
        private void RegisterSignalLockControls()
        {
            string[] dspRoots = { "MainDspCore.", "BackupDspCore." };

            foreach (int port in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BlacklightPort))
            {
                foreach (string dspRoot in dspRoots)
                {
                    for (int localCurPort = 0; localCurPort < 2; localCurPort++)
                    {
                        string blSignalLock = dspRoot + "BlacklightPortSignalLock";
                        EventAssignerControl blacklightChannelControl = new EventAssignerControl(new ControlId(blSignalLock, AssignerRegularity.BlacklightPort, port, localCurPort));
                        Assigner.TheAssigner.AssignById(blacklightChannelControl, new FunctionId(blSignalLock, AssignerRegularity.BlacklightPort, port, localCurPort), AssignerFunctionLocation.Local);
                        blacklightChannelControl.DisplayChanged += controlOnDisplayChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Any LED On event on a signal lock control republishes the redundancy state; an LED Off
        /// or a non-LED argument is logged as a warning and changes nothing.
        /// </summary>
        private void controlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            LedValueEventArgs ledArgs = e as LedValueEventArgs;
            if(ledArgs != null &&
                ledArgs.LedStatus == LedStatus.On)
            {
                NotifyChangeListeners();
            }
            else
            {
                Log.TraceEvent(TraceEventType.Warning, 0, string.Format("Received unexpected args: {0}", e));
            }
        }

        /// <summary>
        /// When redundancy is enabled one true is sent; when it is disabled, true and then false
        /// are sent, so the control always ends on the stored value.
        /// </summary>
        private void NotifyChangeListeners()
        {
            // Don't export False if already False or True if already True because this will cause the control to flicker
            // in the UI, instead set the control to the opposite and then set it to its correct state.
            if (_globalRedundancyEnabled)
            {
                _globalRedundancyControl.Send(new BoolValueEventArgs(_globalRedundancyEnabled));
            }
            else
            {
                _globalRedundancyControl.Send(new BoolValueEventArgs(!_globalRedundancyEnabled));
                _globalRedundancyControl.Send(new BoolValueEventArgs(_globalRedundancyEnabled));
            }
        }

#endregion

        /// <summary>
        /// Returns false only when the pair fails validation; both enable and disable paths return
        /// true, including when nothing needed to change.
        /// </summary>
        internal bool CloneDevice(int port1, int port2, bool splitMode)
        {
            if (!ValidatePortPair(port1, port2))
            {
                return false;
            }

            SplitModePortPair splitModePortPair = new SplitModePortPair(port1, port2);
            SplitModePortPair[] existingSplitModes = HcDevicesConfigurationProvider.GlobalConfiguration.SplitModePortPairs;

            if (splitMode)
            {
                return TryEnableConfig(splitModePortPair, existingSplitModes);
            }
                
            return TryDisableConfig(splitModePortPair, existingSplitModes);
        }

        private bool TryEnableConfig(SplitModePortPair splitModePortPair, SplitModePortPair[] existingSplitModes)
        {
            // A pair already in the list counts as success without rewriting the configuration; a
            // null list is treated as empty.
            if (existingSplitModes != null && existingSplitModes.Contains(splitModePortPair))
            {
                return true;
            }

            List<SplitModePortPair> updatedSplitModes = existingSplitModes?.ToList() ?? new List<SplitModePortPair>();
            updatedSplitModes.Add(splitModePortPair);
            // Adding (1,2) to [(5,6)] stores [(1,2),(5,6)], because the updated list is sorted by
            // Port1 before it is written.
            HcDevicesConfigurationProvider.GlobalConfiguration.UpdateSplitModePortPairs(updatedSplitModes.OrderBy(pair => pair.Port1).ToArray());
            return true;
        }

        private bool TryDisableConfig(SplitModePortPair splitModePortPair, SplitModePortPair[] existingSplitModes)
        {
            // Removing a pair that is not present is a no-op that still reports success.
            if (!existingSplitModes.Contains(splitModePortPair))
            {
                return true;
            }

            // Every entry equal to the given pair is dropped, and the rest are re-sorted by Port1
            // before writing.
            IEnumerable<SplitModePortPair> updatedSplitModes = existingSplitModes.Where(pair => !pair.Equals(splitModePortPair));
            HcDevicesConfigurationProvider.GlobalConfiguration.UpdateSplitModePortPairs(updatedSplitModes.OrderBy(pair => pair.Port1).ToArray());
            return true;
        }

        /// <summary>
        /// Returns the configuration's current pair array; SplitModeCommands prints it as a table.
        /// </summary>
        public SplitModePortPair[] LoadClient()
        {
            return HcDevicesConfigurationProvider.GlobalConfiguration.SplitModePortPairs;
        }

        /// <summary>
        /// Both ports must be valid BlacklightPort indices, the first must be odd and the second
        /// must be the next port: (3,4) passes, (2,3) fails the odd rule and (1,3) fails the follow
        /// rule.
        /// </summary>
        private bool ValidatePortPair(int port1, int port2)
        {
            return AssignerRegularityHelper.IsRegularValid(AssignerRegularity.BlacklightPort, port1)
                    && AssignerRegularityHelper.IsRegularValid(AssignerRegularity.BlacklightPort, port2)
                    && FirstPortOddRule(port1)
                    && SecondPortFollowsFirstRule(port1, port2);
        }

        private bool SecondPortFollowsFirstRule(int port1, int port2)
        {
            return (port1 + 1) == port2;
        }

        private bool FirstPortOddRule(int port1)
        {
            return port1 % 2 != 0;
        }

        /// <summary>
        /// Reads the stored local IO fitted flag; the LocalIOFitted command prints it when no
        /// argument is given.
        /// </summary>
        public bool InsertAction()
        {
            return HcDevicesConfigurationProvider.GlobalConfiguration.IsLocalIOFitted;
        }

        /// <summary>
        /// Writes the flag to the global configuration; the LocalIoFitted display function was sent
        /// its value once at construction and is not resent here.
        /// </summary>
        public void PrintAction(bool localIoFitted)
        {
            HcDevicesConfigurationProvider.GlobalConfiguration.SetIsLocalIoFitted(localIoFitted);
        }
    }
}
