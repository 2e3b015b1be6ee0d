/*
 * Holds the settings of an event destination that is defined by a regularity, a regular number and
 * an inverted flag, and shows the name of the path they point at. Changing Regularity or Regular
 * clears PathName. When both values are usable, it then assigns a path-label function to an
 * assigner control shared per routing id, and that control's DisplayChanged handler writes
 * PathName back. Outgoing changes are sent to the committer as a full settings snapshot, and
 * incoming ones are applied through UpdateFromEventArgs.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using System;
using System.Collections.Generic;

namespace PRIRORA.ViewModel.Events
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
	public class AfvEventDestinationSettings : EventDestinationSettings
	{
		/// <summary>
		/// Shared by every instance of this class, and no entry is removed here; instances with the
		/// same event and module routing ids use the same control.
		/// </summary>
		private static Dictionary<ControlId, EventAssignerControl> s_pathNameControls = new Dictionary<ControlId, EventAssignerControl>();

		private AssignerRegularity m_regularity;

		private int m_regular;

		private bool m_inverted;

		private string m_pathName;

		/// <summary>
		/// Per-instance flag, so SetPathNameFromAssigner is attached to DisplayChanged at most
		/// once, to the control for the routing ids current at the first call.
		/// </summary>
		private bool m_pathNameHandlerEnabled;

		public AssignerRegularity Regularity
		{
			get
			{
				return this.m_regularity;
			}
			set
			{
				if (value != this.m_regularity)
				{
					this.m_regularity = value;
					this.OnPropertyChanged("Regularity");
					this.SetPathNameAndUpdatePathFilter();
				}
			}
		}

		public int Regular
		{
			get
			{
				return this.m_regular;
			}
			set
			{
				if (value != this.m_regular)
				{
					this.m_regular = value;
					this.OnPropertyChanged("Regular");
					this.SetPathNameAndUpdatePathFilter();
				}
			}
		}

		/// <summary>
		/// Unlike Regularity and Regular, a change here leaves PathName and the assigner control
		/// untouched.
		/// </summary>
		public bool Inverted
		{
			get
			{
				return this.m_inverted;
			}
			set
			{
				if (value != this.m_inverted)
				{
					this.m_inverted = value;
					this.OnPropertyChanged("Inverted");
				}
			}
		}

		public string PathName
		{
			get
			{
				return this.m_pathName;
			}
			set
			{
				// A null current name always takes the new value, so the first assignment notifies
				// even when the value is also null.
				if (this.m_pathName == null || !this.m_pathName.Equals(value))
				{
					this.m_pathName = value;
					this.OnPropertyChanged("PathName");
				}
			}
		}

		public AfvEventDestinationSettings()
		{
		}

		private void SetPathNameAndUpdatePathFilter()
		{
			// Cleared first so a stale name is not shown; it stays empty unless the assignment
			// below runs and the control then reports a name.
			this.PathName = "";
			// The fixed name and kInvalid make the key vary only with the two routing ids, which
			// the base UpdateFromEventArgs sets before Regularity and Regular change.
			ControlId controlId = new ControlId("AfvDestinationPathName", AssignerRegularity.kInvalid, this.EventRoutingId, this.ModuleRoutingId);
			if (!AfvEventDestinationSettings.s_pathNameControls.ContainsKey(controlId))
			{
				AfvEventDestinationSettings.s_pathNameControls[controlId] = new EventAssignerControl(controlId);
			}
			if (!this.m_pathNameHandlerEnabled)
			{
				AfvEventDestinationSettings.s_pathNameControls[controlId].DisplayChanged += new EventHandler<ValueEventArgs>(this.SetPathNameFromAssigner);
				this.m_pathNameHandlerEnabled = true;
			}
			// Example: Regularity kNone or Regular 0 skips the assignment and leaves PathName
			// empty, while any other regularity with Regular 3 assigns PathLabel at regular 3.
			if (this.Regularity != AssignerRegularity.kNone && this.Regular > 0)
			{
				FunctionId id = new FunctionId("PathLabel", this.Regularity, this.Regular, 0);
				Assigner.TheAssigner.AssignById(controlId, AssignerControlLocation.kMainArea, id, AssignerFunctionLocation.kValueProvider);
				// Refreshing after the assignment lets DisplayChanged, if raised, carry the new
				// path's name to SetPathNameFromAssigner.
				AfvEventDestinationSettings.s_pathNameControls[controlId].RefreshDisplay();
			}
		}

		private void SetPathNameFromAssigner(object sender, ValueEventArgs e)
		{
			// Only NameDisplayValueEventArgs carry a name; any other display value is ignored, and
			// PathName keeps what it had.
			NameDisplayValueEventArgs nameDisplayValueEventArgs = e as NameDisplayValueEventArgs;
			if (nameDisplayValueEventArgs != null)
			{
				this.PathName = nameDisplayValueEventArgs.LongName;
			}
		}

		public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
		{
			return eventArgs is AfvEventDestinationSettingsValueEventArgs;
		}

		public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
		{
			// The base runs first so the routing ids are current before the Regularity and Regular
			// setters build the control key; if both change, the path lookup runs twice, the first
			// time with the old Regular.
			base.UpdateFromEventArgs(eventArgs);
			AfvEventDestinationSettingsValueEventArgs afvEventDestinationSettingsValueEventArgs = eventArgs as AfvEventDestinationSettingsValueEventArgs;
			if (afvEventDestinationSettingsValueEventArgs != null)
			{
				this.Regularity = afvEventDestinationSettingsValueEventArgs.Regularity;
				this.Regular = afvEventDestinationSettingsValueEventArgs.Regular;
				this.Inverted = afvEventDestinationSettingsValueEventArgs.Inverted;
			}
		}

		public void SendNewSettingsFromOptions(bool inverted)
		{
			// m_inverted is not changed here; Inverted changes only when UpdateFromEventArgs
			// applies new args.
			AfvEventDestinationSettingsValueEventArgs eventArgs = new AfvEventDestinationSettingsValueEventArgs(this.EventRoutingId, this.ModuleRoutingId, this.IsEnabled, this.State, this.Regularity, this.Regular, inverted);
			// Without a committer set through SetModuleSettingsCommitter, the change is dropped
			// silently.
			if (this.m_settingsCommitter != null)
			{
				this.m_settingsCommitter.CommitEventModuleSettings(eventArgs);
			}
		}

		public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
		{
			// IsEnabled in the snapshot is the inverse of eventModuleDisabled, and every other
			// field is the current value.
			AfvEventDestinationSettingsValueEventArgs eventArgs = new AfvEventDestinationSettingsValueEventArgs(this.EventRoutingId, this.ModuleRoutingId, !eventModuleDisabled, this.State, this.Regularity, this.Regular, this.Inverted);
			if (this.m_settingsCommitter != null)
			{
				this.m_settingsCommitter.CommitEventModuleSettings(eventArgs);
			}
		}
	}
}
