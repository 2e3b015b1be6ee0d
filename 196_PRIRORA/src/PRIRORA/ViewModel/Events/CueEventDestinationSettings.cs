/*
 * Represents an event destination that targets a cue and one of its input actions, stored only as
 * a cue unique id and an input action index. Cue and InputAction are looked up on each read from a
 * static cue list reporter. Instances re-notify both properties when that reporter signals a list
 * change: they subscribe in the constructor and unsubscribe in Dispose. Changes to the settings go
 * to the committer as a full snapshot.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.ViewModel.CueAutomation;
using System;

namespace PRIRORA.ViewModel.Events
{
	public class CueEventDestinationSettings : EventDestinationSettings
	{
		/// <summary>
		/// Static, so it must be set before instances are built; an instance constructed while it
		/// is null never subscribes to CueListChanged.
		/// </summary>
		private static IReportsCueList s_cueListReporter;

		private int m_cueUniqueId;

		private int m_inputActionIndex;

		public static IReportsCueList CueListReporter
		{
			get
			{
				return CueEventDestinationSettings.s_cueListReporter;
			}
			set
			{
				CueEventDestinationSettings.s_cueListReporter = value;
			}
		}

		public CueValueEventArgs Cue
		{
			get
			{
				if (CueEventDestinationSettings.CueListReporter != null)
				{
					// Searched on every read; the result is null when no reporter is set or no cue
					// has the stored id.
					CueValueEventArgs cueValueEventArgs = CueEventDestinationSettings.CueListReporter.CueList.Find((CueValueEventArgs c) => c.UniqueId == this.m_cueUniqueId);
                    if (cueValueEventArgs != null)
					{
						return cueValueEventArgs;
					}
				}
				return null;
			}
		}

		public InputActionEventArgs InputAction
		{
			get
			{
				CueValueEventArgs cue = this.Cue;
				InputActionEventArgs result;
				// Null when the cue is missing or has no action at m_inputActionIndex.
				if (cue != null && cue.InputActions.TryGetValue(this.m_inputActionIndex, out result))
				{
					return result;
				}
				return null;
			}
		}

		public CueEventDestinationSettings()
		{
			if (CueEventDestinationSettings.CueListReporter != null)
			{
				CueEventDestinationSettings.CueListReporter.CueListChanged += new EventHandler(this.UpdateCueOnCueListChanged);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && CueEventDestinationSettings.CueListReporter != null)
				{
					// Removes the handler added in the constructor; a new delegate for the same
					// method and instance compares equal to it.
					CueEventDestinationSettings.CueListReporter.CueListChanged -= new EventHandler(this.UpdateCueOnCueListChanged);
				}
			}
			finally
			{
				// finally keeps base disposal running even if unsubscribing throws.
				base.Dispose(disposing);
			}
		}

		private void UpdateCueOnCueListChanged(object sender, EventArgs e)
		{
			this.OnPropertyChanged("Cue");
			this.OnPropertyChanged("InputAction");
		}

		public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
		{
			return eventArgs is CueEventDestinationSettingsValueEventArgs;
		}

		public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
		{
			base.UpdateFromEventArgs(eventArgs);
			CueEventDestinationSettingsValueEventArgs cueEventDestinationSettingsValueEventArgs = eventArgs as CueEventDestinationSettingsValueEventArgs;
			if (cueEventDestinationSettingsValueEventArgs != null)
			{
				// The fields are written directly and only what changed is notified: a new cue id
				// notifies Cue and InputAction, and a new index notifies only InputAction.
				if (cueEventDestinationSettingsValueEventArgs.CueUniqueId != this.m_cueUniqueId)
				{
					this.m_cueUniqueId = cueEventDestinationSettingsValueEventArgs.CueUniqueId;
					// InputAction depends on the cue as well, so it is re-notified here too.
					this.OnPropertyChanged("Cue");
					this.OnPropertyChanged("InputAction");
				}
				if (cueEventDestinationSettingsValueEventArgs.InputActionIndex != this.m_inputActionIndex)
				{
					this.m_inputActionIndex = cueEventDestinationSettingsValueEventArgs.InputActionIndex;
					this.OnPropertyChanged("InputAction");
				}
			}
		}

		public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
		{
			// IsEnabled in the snapshot is the inverse of eventModuleDisabled, and the cue id and
			// action index are sent unchanged.
			CueEventDestinationSettingsValueEventArgs eventArgs = new CueEventDestinationSettingsValueEventArgs(this.EventRoutingId, this.ModuleRoutingId, !eventModuleDisabled, this.State, this.m_cueUniqueId, this.m_inputActionIndex);
			if (this.m_settingsCommitter != null)
			{
				this.m_settingsCommitter.CommitEventModuleSettings(eventArgs);
			}
		}
	}
}
