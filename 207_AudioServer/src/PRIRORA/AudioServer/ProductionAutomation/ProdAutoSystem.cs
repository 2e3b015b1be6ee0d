using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIConfig;

namespace PRIRORA.AudioServer.ProductionAutomation
{
    /// <summary>
    /// The console's production automation (an outside automation controller driving the faders of the paths assigned
    /// to it), as the setup menu's production automation page (151) reaches it: the switches "ProductionAutomationEnable",
    /// "ProductionAutomationShowfileControlEnabled" and "ProductionAutomationRestartConnection", the counts of assigned
    /// paths "NumChannelPathsEnabled" and "NumMasterPathsEnabled" (ControlStatic), and a "ProdAutoPathAssignment" per
    /// channel slot (Control, which 078's groups call PriroraProdAutoChPath) and per master slot (DeviceController,
    /// 078's PriroraProdAutoMstrPath), each holding the path assigned to that slot. Production automation starts off.
    /// The controller and the link to it are not in this tree: the connection is enabled and restarted here, with no
    /// controller behind it.
    /// </summary>
    public sealed class ProdAutoSystem
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ProdAutoSystem", SourceLevels.Information);

        private readonly object m_lock = new object();
        private readonly List<PathSlotFunction> m_channelSlots = new List<PathSlotFunction>();
        private readonly List<PathSlotFunction> m_masterSlots = new List<PathSlotFunction>();
        private EventSwitchAssignerFunction m_enable;
        private EventSwitchAssignerFunction m_showfileControlEnabled;
        private EventTriggerSwitchAssignerFunction m_restartConnection;
        private ReadonlyRealAssignerFunction m_channelCount;
        private ReadonlyRealAssignerFunction m_masterCount;
        private bool m_enabled;
        private bool m_showfileControl;

        private ProdAutoSystem()
        {
        }

        public static ProdAutoSystem TheSystem { get; } = new ProdAutoSystem();

        /// <summary>Makes the production automation functions (once).</summary>
        public void InitConnection()
        {
            lock (m_lock)
            {
                if (m_enable != null)
                    return;
                m_enable = new EventSwitchAssignerFunction("ProductionAutomationEnable", AssignerRegularity.ControlStatic, 0, 0, LedStatus.Off,
                    (function, e) => { if (e.SwitchValue == SwitchEventType.Press) SetEnabled(!m_enabled); });
                m_showfileControlEnabled = new EventSwitchAssignerFunction("ProductionAutomationShowfileControlEnabled", AssignerRegularity.ControlStatic, 0, 0, LedStatus.Off,
                    (function, e) => { if (e.SwitchValue == SwitchEventType.Press) SetShowfileControl(!m_showfileControl); });
                m_restartConnection = new EventTriggerSwitchAssignerFunction("ProductionAutomationRestartConnection", AssignerRegularity.ControlStatic, 0, 0, null,
                    RestartConnection, LedStatus.On, LedStatus.Off);

                m_channelCount = new ReadonlyRealAssignerFunction("NumChannelPathsEnabled", AssignerRegularity.ControlStatic, 0, 0, DisplayAs.Integer, 0, 0,
                    AssignerRegularityHelper.AllRegulars(AssignerRegularity.Control).Count());
                m_masterCount = new ReadonlyRealAssignerFunction("NumMasterPathsEnabled", AssignerRegularity.ControlStatic, 0, 0, DisplayAs.Integer, 0, 0,
                    AssignerRegularityHelper.AllRegulars(AssignerRegularity.DeviceController).Count());
                AssignerRegularity[] channelPaths = PathRegularityConfig.AllLayerablePathRegularities.Where(r => r.ControlledByProductionAutomation() && r.IsChan()).ToArray();
                AssignerRegularity[] masterPaths = PathRegularityConfig.AllLayerablePathRegularities.Where(r => r.ControlledByProductionAutomation() && r.IsBusRoutingDest()).ToArray();
                foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Control))
                    m_channelSlots.Add(new PathSlotFunction(this, AssignerRegularity.Control, regular, channelPaths));
                foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DeviceController))
                    m_masterSlots.Add(new PathSlotFunction(this, AssignerRegularity.DeviceController, regular, masterPaths));
            }
        }

        private void SetEnabled(bool enabled)
        {
            lock (m_lock)
            {
                m_enabled = enabled;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Production automation {0}.", enabled ? "enabled" : "disabled");
            m_enable.SendToDisplays((enabled ? LedStatus.On : LedStatus.Off).ToLedValueEventArgs());
        }

        private void SetShowfileControl(bool enabled)
        {
            lock (m_lock)
            {
                m_showfileControl = enabled;
            }
            m_showfileControlEnabled.SendToDisplays((enabled ? LedStatus.On : LedStatus.Off).ToLedValueEventArgs());
        }

        /// <summary>Restarts the connection to the controller; with production automation off there is none to restart.</summary>
        private void RestartConnection()
        {
            bool enabled;
            lock (m_lock)
            {
                enabled = m_enabled;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, enabled
                ? "Production automation connection restarted."
                : "Production automation is off: no connection to restart.");
        }

        private void UpdateCounts()
        {
            m_channelCount.SendValue(m_channelSlots.Count(slot => slot.IsAssigned));
            m_masterCount.SendValue(m_masterSlots.Count(slot => slot.IsAssigned));
        }

        /// <summary>
        /// "ProdAutoPathAssignment" of a slot: the path assigned to it, one of the slot's valid path regularities; a
        /// path of no regularity (not set, unknown) clears the slot.
        /// </summary>
        private sealed class PathSlotFunction : AssignerFunction
        {
            private readonly ProdAutoSystem m_system;
            private readonly AssignerRegularity[] m_validPaths;
            private volatile RegularityRegularValueEventArgs m_path = RegularityRegularValueEventArgs.NotSet;

            public PathSlotFunction(ProdAutoSystem system, AssignerRegularity slotRegularity, int regular, AssignerRegularity[] validPaths)
                : base("ProdAutoPathAssignment", slotRegularity, regular, 0, DisplayAs.RegularityRegular, RegularityRegularValueEventArgs.NotSet, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None)
            {
                m_system = system;
                m_validPaths = validPaths;
            }

            public bool IsAssigned => !IsNoPath(m_path.Regularity);

            private static bool IsNoPath(AssignerRegularity regularity)
            {
                return regularity == AssignerRegularity.NotSet || regularity == AssignerRegularity.Unknown;
            }

            protected override void CollatePrepareData()
            {
                if (PrepareData == null)
                    PrepareData = new RegularityRegularPrepareEventArgs();
                ((RegularityRegularPrepareEventArgs)PrepareData).ValidRegularities = m_validPaths;
                base.CollatePrepareData();
            }

            protected override void Input(ValueEventArgs e)
            {
                if (!(e is RegularityRegularValueEventArgs path) || !(IsNoPath(path.Regularity) || m_validPaths.Contains(path.Regularity)))
                    return;
                m_path = path;
                SendToDisplays(path);
                m_system.UpdateCounts();
            }
        }
    }
}
