/*
 * Base view models for event modules. EventModule holds a fixed UniqueId and a Settings object
 * that it attaches as a child container. The generic subclass adds a Type value drawn from an enum
 * and builds a trace-message prefix from the type name, settings ids and UniqueId.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Events
{
	public abstract class EventModule<TModuleType> : EventModule
		where TModuleType : struct
	{
		protected abstract void TraceEvent(TraceEventType eventType, int id, string format, params object[] args);

		/// <summary>
		/// TModuleType must be an enum: Enum.GetValues throws for other structs when this field is
		/// initialized.
		/// </summary>
		public static readonly IEnumerable<TModuleType> TypeValues =
			Enum.GetValues(typeof(TModuleType)).Cast<TModuleType>();
		private TModuleType typeField;

		protected EventModule(int uniqueId)
			: base(uniqueId)
		{ }

		public TModuleType Type
		{
			get { return typeField; }
			set
			{
				// Setting an equal value raises nothing; a change raises TypeChanged before the
				// property notification.
				if (!value.Equals(typeField))
				{
					typeField = value;
					TypeChanged?.Invoke(this, EventArgs.Empty);
					OnPropertyChanged("Type");
				}
			}
		}

		public event EventHandler TypeChanged;

		/// <summary>
		/// With event routing 3, module routing 7 and UniqueId 12 this gives "TypeName (3,7;12): "
		/// followed by format; without Settings it gives "TypeName (12): ".
		/// </summary>
		protected string BuildTraceString(string format)
		{
			var builder = new StringBuilder();
			builder.Append(GetType().Name);
			builder.Append(" (");
			if (Settings != null)
			{
				builder.Append($"{Settings.EventRoutingId},{Settings.ModuleRoutingId};");
			}
			builder.Append($"{UniqueId}): ");
			builder.Append(format);
			return builder.ToString();
		}
	}

	public abstract class EventModule : ContainerViewModel
	{
		private readonly int uniqueId;
		private EventModuleSettings settings;
		
		protected EventModule(int uniqueId)
		{
			this.uniqueId = uniqueId;
		}
        
		public int UniqueId => uniqueId;

		public EventModuleSettings Settings
		{
			get { return settings; }
			// The old settings are removed as a child before the new ones are added, and both
			// notifications fire even when the same object is set again.
			set
			{
				if (settings != null)
				{
					RemoveChild(settings);
				}

				settings = value;

				if (settings != null)
				{
					AddChildren(settings);
				}

				SettingsChanged?.Invoke(this, EventArgs.Empty);
				OnPropertyChanged("Settings");
			}
		}

		public event EventHandler SettingsChanged;
	}
}
