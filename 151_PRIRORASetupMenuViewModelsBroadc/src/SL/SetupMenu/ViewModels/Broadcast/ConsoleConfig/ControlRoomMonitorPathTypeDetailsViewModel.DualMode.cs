/*
 * A monitoring path-type details view model that limits which formats each regular may take, and
 * switches between two limit maps according to whether an assigned dual-mode control shows its LED
 * on. The constructor sets IsEditable from the access control level and keeps it current through
 * the level-changed event. LoadInScope builds and assigns the dual-mode control on its first call,
 * then applies the map for the current mode. Each later LED change that flips the mode applies the
 * other map again through SetPerRegularRestrictedFormats.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AccessControl;
using PRIRORA.AssignerLib;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.ConsoleConfig;

namespace SL.SetupMenu.ViewModels.Broadcast.ConsoleConfig {
    public class ControlRoomMonitorPathTypeDetailsViewModel : PathTypeDetailsViewModel {
        // Constants
        private const int maxMonitorComponents = 12;
        private const int maxDualModeComponents = 6;

        // Instance fields
        private bool dualMode;
        private EventAssignerControl dualModeAssigner;

        // Static fields
        private static readonly int largeOutputCountIndex =
            AssignerRegularityHelper.Min(AssignerRegularity.ControlRoomMonitor);

        /// <summary>
        /// Static initializers run in textual order, so this field and both maps must stay below
        /// largeOutputCountIndex, or they would read it as 0.
        /// </summary>
        private static readonly int monitoringOn = largeOutputCountIndex + 1;

        /// <summary>
        /// The single-mode map gives monitoringOn this empty array.
        /// </summary>
        private static readonly FormatId[] noFormats = new FormatId[0];

        /// <summary>
        /// A lazy query that both format arrays below enumerate separately, so Enum.GetValues runs
        /// once for each of them.
        /// </summary>
        private static readonly IEnumerable<FormatName> enabledFormats =
            Enum.GetValues(typeof(FormatName)).Cast<FormatName>()
                .Where(f => f != FormatName.None && f != FormatName.Unknown && f != FormatName.Unsupported);

        private static readonly FormatId[] monitoringOutputFormats =
            enabledFormats.Where(f => f.GetNumComponents() <= maxMonitorComponents).Select(FormatUtilities.GetFormatId).ToArray();

        /// <summary>
        /// This is a subset of monitoringOutputFormats: a format with 8 components passes the 12
        /// limit but not the 6 limit.
        /// </summary>
        private static readonly FormatId[] dualModeFormats =
            enabledFormats.Where(f => f.GetNumComponents() <= maxDualModeComponents).Select(FormatUtilities.GetFormatId).ToArray();

        private static readonly Dictionary<int, FormatId[]> singleModeFormatsMap = new Dictionary<int, FormatId[]>() {
            { largeOutputCountIndex, monitoringOutputFormats },
            { monitoringOn, noFormats },
        };

        private static readonly Dictionary<int, FormatId[]> dualModeFormatsMap =
            new Dictionary<int, FormatId[]>() {
                { largeOutputCountIndex, dualModeFormats },
                { monitoringOn, dualModeFormats },
            };

        // Instance constructors

        public ControlRoomMonitorPathTypeDetailsViewModel() : base(ConsoleConfigurationUtils.PathTypeName.MonitoringConsoleMonitoring) {
            // Set initial access control
            AccessControlClient.TheInstance.AccessControlLevelChanged += OnAccessControlLevelChanged;

            // Applies the current level once, since the event only reports later changes.
            OnAccessControlLevelChanged();
        }

        // Non-public instance methods
        private void OnAccessControlLevelChanged() {
            IsEditable = AccessControlClient.TheInstance.IsFeatureAllowed(AccessControlArgs.AccessControlledFeature.ConsoleMonitorSectionSettings);
        }

        private Dictionary<int, FormatId[]> RestrictedFormatsMap() {
            return dualMode ? dualModeFormatsMap : singleModeFormatsMap;
        }


        // Non-public instance methods
        private void HandleDualModeChanged(Object sender, ValueEventArgs eventArgs) {
            // Events of any other argument type are ignored.
            LedValueEventArgs eventArgs2 = eventArgs as LedValueEventArgs;

            if(eventArgs2 == null)
                return;

            var newDualMode = eventArgs2.LedStatus == LedStatus.On;

            // The map is reapplied only when the mode actually flips, not on repeated LED updates
            // with the same status.
            if(dualMode != newDualMode) {
                dualMode = newDualMode;
                SetPerRegularRestrictedFormats(RestrictedFormatsMap());
            }
        }

        // Public instance methods
        public override void LoadInScope(AssignerScope assignerScope) {
            base.LoadInScope(assignerScope);

            // The null check means only the first scope creates the control, and later LoadInScope
            // calls reuse the name from that first scope.
            if(dualModeAssigner == null) {
                dualModeAssigner = new EventAssignerControl($"{assignerScope.NamePrefix}.MonitorDualMode",
                                                            assignerScope.Regularity,
                                                            assignerScope.Regular,
                                                            assignerScope.Index);

                Assigner.TheAssigner.AssignByName(dualModeAssigner.Id,
                                                  AssignerControlLocation.Console,
                                                  "MonitorSectionDualMode",
                                                  AssignerRegularity.CrossPointMatrix,
                                                  0,
                                                  0,
                                                  AssignerFunctionLocation.Dsp);

                dualModeAssigner.DisplayChanged += HandleDualModeChanged;

                // Applies the map right away, so limits exist before any LED event arrives.
                SetPerRegularRestrictedFormats(RestrictedFormatsMap());
            }
        }
    }
}
