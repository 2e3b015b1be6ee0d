/*
 * Base for the view model of one event module. It holds the event and module routing ids, the
 * enabled flag, the state, the creation type, and the committer that subclasses send new settings
 * to. UpdateFromEventArgs copies the common fields from received args, and subclasses extend it
 * after calling the base. IsCompatibleWithEventArgs lets a caller check the args type before
 * applying it.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.Events;
using System;
using System.Diagnostics;

namespace PRIRORA.ViewModel.Events
{
	public abstract class EventModuleSettings : UIFramework.ViewModel
	{
		private int m_eventRoutingId;

		private int m_moduleRoutingId;

		private bool m_isEnabled;

		private bool m_state;

		private ModuleCreationType m_creationType;

		/// <summary>
		/// Null until SetModuleSettingsCommitter is called; the subclasses here skip committing
		/// while it is null.
		/// </summary>
		protected ICommitsEventModuleSettings m_settingsCommitter;

		public int EventRoutingId
		{
			get
			{
				return this.m_eventRoutingId;
			}
			set
			{
				if (value != this.m_eventRoutingId)
				{
					this.m_eventRoutingId = value;
					this.OnPropertyChanged("EventRoutingId");
				}
			}
		}

		public int ModuleRoutingId
		{
			get
			{
				return this.m_moduleRoutingId;
			}
			set
			{
				if (value != this.m_moduleRoutingId)
				{
					this.m_moduleRoutingId = value;
					this.OnPropertyChanged("ModuleRoutingId");
				}
			}
		}

		public bool IsEnabled
		{
			get
			{
				return this.m_isEnabled;
			}
			set
			{
				if (this.m_isEnabled != value)
				{
					this.m_isEnabled = value;
					this.OnPropertyChanged("IsEnabled");
				}
			}
		}

		public bool State
		{
			get
			{
				return this.m_state;
			}
			set
			{
				// There is no equality check, so every assignment notifies and writes a trace
				// line, even when the value is unchanged.
				this.m_state = value;
				this.OnPropertyChanged("State");
				this.TraceEvent(TraceEventType.Information, 0, "Updating State to {0}", new object[]
				{
					this.m_state.ToString()
				});
			}
		}

		public ModuleCreationType CreationType
		{
			get
			{
				return this.m_creationType;
			}
			set
			{
				// Raises no change notification, unlike the other properties.
				this.m_creationType = value;
			}
		}

		protected EventModuleSettings()
		{
		}

		public void SetModuleSettingsCommitter(ICommitsEventModuleSettings settingsCommitter)
		{
			this.m_settingsCommitter = settingsCommitter;
		}

		public virtual void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
		{
			this.TraceEvent(TraceEventType.Information, 0, "Updating from EventArgs", Array.Empty<object>());
			// Accepts any settings args with no cast; subclasses call this first so that their own
			// setters see the new routing ids.
			this.EventRoutingId = eventArgs.EventRoutingId;
			this.ModuleRoutingId = eventArgs.ModuleRoutingId;
			this.CreationType = eventArgs.CreationType;
			this.IsEnabled = eventArgs.IsEnabled;
		}

		/// <summary>
		/// Does nothing here; the subclasses that commit settings override it.
		/// </summary>
		public virtual void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
		{
		}

		public abstract bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs);

		protected string BuildTraceString(string format)
		{
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// GetType gives the runtime subclass name: CueEventDestinationSettings with ids 3 and
			// 7 yields "CueEventDestinationSettings (3.7): " before the format.
			stringBuilder.Append(string.Format("{0} ({1}.{2}): ", base.GetType().Name, this.EventRoutingId, this.ModuleRoutingId));
			stringBuilder.Append(format);
			return stringBuilder.ToString();
		}

		protected abstract void TraceEvent(TraceEventType eventType, int id, string format, params object[] args);
	}
}
