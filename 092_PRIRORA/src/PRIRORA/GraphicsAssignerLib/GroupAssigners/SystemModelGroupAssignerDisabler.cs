using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;

using PRIRORA.GraphicsAssignerLib;

using PRIRORA.GraphicsAssignerLib.Functions;

using PRIRORA.RalneRen.Platform.SettingsViewer;

using PRIRORA.ConnectivityDiscoveryLib;

using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
    /// <summary>
    /// A Group Assigner Enabler that will enable or disable the group assigner, based
    /// upon the current system model and the connectivity mode.
    /// </summary>
	public class SystemModelGroupAssignerDisabler : IHasGroupAssignmentEnableState
    {
        /// <summary>
        /// Holds the last computed state; it is only written by UpdateEnableState.
        /// </summary>
        private GroupAssignerEnableState state;

	    /// <summary>
	    /// A HashSet of the supplied System Models.
	    /// </summary>
	    private readonly HashSet<Model> m_modelSet;

		/// <summary>
		/// Constructs a SystemModelGroupAssignerDisabler
		/// </summary>
		/// <param name="enabledModels">A sequence of the system models.</param>
		public SystemModelGroupAssignerDisabler(IEnumerable<Model> enabledModels)
		{
			// Initialise the HashSet and add all the System Models to the set.
			m_modelSet = new HashSet<Model>(enabledModels);

			// Get notified of System Model changes.
			var capabilitiesViewer = SystemCapabilitiesViewer.TheCapabilitiesViewer;
			// Subscribes for the lifetime of the process; the handler is never removed, so this
			// instance stays reachable from the capabilities viewer.
			capabilitiesViewer.CurrentModel.ValueChanged += CapabilitiesViewerRefresh;

			// Update the enabled state
			UpdateEnableState();

		}

	    /// <summary>
        /// Gets whether group assignment is enabled
        /// </summary>
        public GroupAssignerEnableState EnableState
        {
            get { return state; }
            private set { state = value; }
        }

        /// <summary>
        /// Event that is fired whenever EnableStateChanged changes
        /// </summary>
		public event EventHandler EnableStateChanged;

		/// <summary>
		/// Fire the EnableStateChanged Event
		/// </summary>
	    private void RaiseEnableStateChanged()
	    {
		    // Get a local copy of the event for thread-safe invocation.
		    var enableStateChangedLocal = EnableStateChanged;
		    // With no subscribers the event is null and invocation is skipped.
		    if (enableStateChangedLocal != null)
		    {
			    enableStateChangedLocal(this, System.EventArgs.Empty);
		    }
	    }

		/// <summary>
		/// Update the State of the Enabler, based upon the current system model and the
		/// connectivity mode.
		/// </summary>
		private void UpdateEnableState()
		{
			// The current system model.
			var currentSystemModel = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();

			// Whether the current system model is one of the supplied system models.
			var isDisabledSystemModel = m_modelSet.Contains(currentSystemModel);

			// Whether the connectivity mode is ISOLATING.
			var isDisabledAbortPort = Singleton<Connectivity>.Instance.Mode == ConnectivityMode.ISOLATING;

			// Set the Enabled State from the system model and the connectivity mode.
			EnableState = (isDisabledSystemModel || isDisabledAbortPort) ?
				GroupAssignerEnableState.Enabled : GroupAssignerEnableState.Disabled;

			// Notify the world of a change
			RaiseEnableStateChanged();
		}

		/// <summary>
		/// Refreshes the capabilities Viewer
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CapabilitiesViewerRefresh(object sender, System.EventArgs e)
		{
			// Every model change recomputes the state and raises EnableStateChanged, even when the
			// resulting state is the same as before.
			UpdateEnableState();
		}

	}
}
