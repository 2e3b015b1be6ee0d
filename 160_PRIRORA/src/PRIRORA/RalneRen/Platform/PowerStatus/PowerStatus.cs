/*
 * Drives power-supply status indicators. PowerStatusAssignerFunction is a read-only LED function
 * that starts On and sends a flashing red message to its displays when shutdown begins.
 * PowerStatusManager creates two PsuStatusAssignerFunction instances, with indices 0 and 1. It
 * then subscribes to the physical-model setting and applies it at once, marking the first N
 * functions valid. N comes from an optional per-model override map and otherwise defaults to two.
 * The manager reads PhysicalModelSettingViewer.TheSettingsViewer in its constructor, so that
 * viewer must exist before the manager is built.
 */
using System;
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.Platform.PowerStatus
{
    public class PowerStatusAssignerFunction : ReadonlyLedAssignerFunction
    {
        /// <summary>
        /// Built once per instance and reused for every shutdown notification.
        /// </summary>
        readonly LedValueEventArgs m_disabledMessage = LedValueEventArgs.Create(LedStatus.Flashing,
            LedColourType.Red);

        public PowerStatusAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, LedValueEventArgs.On)
        {
            // Each instance subscribes itself, so no caller has to forward the shutdown event to
            // it.
            LifetimeManagement.OnBeginShutDown += LifetimeManagement_OnBeginShutDown;
        }

        private void LifetimeManagement_OnBeginShutDown(object sender, EventArgs e)
        {
            // At shutdown the LED changes from the On value passed to the base constructor to
            // flashing red.
            SendToDisplays(m_disabledMessage);
        }
    }


    /// <summary>
    /// Manager for the PSU Power Status functions used on DCP/RP
    /// </summary>
    public class PowerStatusManager
    {
        protected static readonly SeverityTraceSource s_trace
            = new SeverityTraceSource("PowerStatusManager", SourceLevels.Information);

        /// <summary>
        /// Fixed count of PSU status functions. It sizes the list, bounds both loops and is the
        /// upper limit checked against per-model overrides.
        /// </summary>
        protected const int NumPsuStatuses = 2;
        /// <summary>
        /// Maps a model to how many PSU statuses are valid for it. Models missing from the map get
        /// NumPsuStatuses.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<PhysicalModel, int> m_numValidPsuStatusesByModel;

        private readonly System.Collections.Generic.List<PsuStatusAssignerFunction> m_psuStatusFunctions
            = new System.Collections.Generic.List<PsuStatusAssignerFunction>(NumPsuStatuses);

        /// <summary>
        /// PowerStatusManager Constructor.
        /// </summary>
        /// <param name="allowPsuStatusSwitchInput">
        /// Whether to allow input on PSU Power Status Switches
        /// Input allowed on DCP only
        /// </param>
        /// <param name="numValidPsuStatusesByModel">
        /// Optional valid PSU Power Status override values
        /// </param>
        public PowerStatusManager(bool allowPsuStatusSwitchInput = false, System.Collections.Generic.Dictionary<PhysicalModel, int> numValidPsuStatusesByModel = null)
        {
            // A null argument becomes an empty map, so lookups need no null check and every model
            // falls back to the default.
            m_numValidPsuStatusesByModel = numValidPsuStatusesByModel ?? new System.Collections.Generic.Dictionary<PhysicalModel, int>();

            for (var i = 0; i < NumPsuStatuses; i++)
            {
                // The functions share a name, regularity and regular value and differ only by
                // index i (0 or 1). Both receive the same allowPsuStatusSwitchInput flag.
                m_psuStatusFunctions.Add(new PsuStatusAssignerFunction(
                    "PsuPowerStatus",
                    AssignerRegularity.Local,
                    0,
                    i, allowPsuStatusSwitchInput));
            }

            SettingsViewer
                .PhysicalModelSettingViewer
                .TheSettingsViewer
                .CurrentPhysicalModelViewer
                .ValueChanged += SetModelSpecificPowerStatusValidity;
            // Subscribing first and then calling directly means validity matches the current model
            // from construction onward, not only after the first model change.
            SetModelSpecificPowerStatusValidity(this, EventArgs.Empty);
        }

        protected System.Collections.Generic.IReadOnlyList<PsuStatusAssignerFunction> PsuStatusAssignerFunctions
        {
            get { return m_psuStatusFunctions; }
        }

        /// <summary>
        /// Returns the override for the model if present, otherwise NumPsuStatuses. For example, an
        /// override of 1 for one model gives 1 for that model and 2 for every other model.
        /// </summary>
        private int GetNumValidPsuStatuses(PhysicalModel model)
        {
            int rc;
            if (!m_numValidPsuStatusesByModel.TryGetValue(model, out rc))
            {
                rc = NumPsuStatuses;
            }

            // Only values above NumPsuStatuses trip this assertion. A negative override passes and
            // makes every status invalid.
            PriroraAssert.Assert(rc <= NumPsuStatuses, "Number of active PSUs exceeds number or supported PSUs");
            return rc;
        }

        private void SetModelSpecificPowerStatusValidity(object sender, EventArgs eventArgs)
        {
            var currentModel = SettingsViewer.PhysicalModelSettingViewer.TheSettingsViewer.CurrentPhysicalModelViewer
                .GetValue();
            var numValidPsuStatuses = GetNumValidPsuStatuses(currentModel);

            for (int i = 0; i < NumPsuStatuses; ++i)
            {
                // Index i is valid when it is below the count. With a count of 1, index 0 gets
                // true and index 1 gets false; with 0, both get false.
                m_psuStatusFunctions[i].SetPsuValidity(i < numValidPsuStatuses);
            }
        }
    }
}
