/*
 * Interactivity trigger that subscribes by reflection to the event named by EventName on the
 * Source object, and asks the associated TriggerContext to toggle its display state when that
 * event fires. The trigger owns one TriggerEventHandler, created in OnAttached and dropped in
 * OnDetaching. Changing Source or EventName stops any active subscription, then UpdateHandler
 * resubscribes when both are set. Before attachment there is no handler, so property changes are
 * only recorded and take effect in OnAttached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIRORA.GUIUtils
{
	public class DisplayEventTrigger : Trigger
	{
		/// <summary>
		/// Holds one live subscription at a time; StartHandling throws while active, so
		/// StopHandling must come first.
		/// </summary>
		private class TriggerEventHandler
		{
			private readonly TriggerContext triggerContext;

			/// <summary>
			/// Shared by all instances and keyed by source type and event name, so each event is
			/// looked up by reflection only once.
			/// </summary>
			private static readonly Dictionary<Tuple<Type, string>, EventInfo> sourceEventInfoLookup = new Dictionary<Tuple<Type, string>, EventInfo>();

			public bool IsActive { get; private set; }

			private DependencyObject EventSource { get; set; }

			private EventInfo SourceEventInfo { get; set; }

			private Delegate EventHandlerDelegate { get; set; }

			/// <summary>
			/// Resolves OnInvoke(object, RoutedEventArgs) on each access; the subscribed event's
			/// handler type must be compatible with that signature or CreateDelegate throws.
			/// </summary>
			private static MethodInfo EventHandlerMethodInfo => typeof(TriggerEventHandler).GetMethod("OnInvoke", new Type[2]
			{
				typeof(object),
				typeof(RoutedEventArgs)
			});

			public TriggerEventHandler(TriggerContext triggerContext)
			{
				this.triggerContext = triggerContext;
			}

			private static EventInfo GetSourceEventInfo(Type sourceType, string eventName)
			{
				Tuple<Type, string> key = Tuple.Create(sourceType, eventName);
				if (sourceEventInfoLookup.ContainsKey(key))
				{
					return sourceEventInfoLookup[key];
				}
				EventInfo eventInfo = sourceType.GetEvent(eventName);
				if (eventInfo == null)
				{
					// An unknown event name fails here, before IsActive is set, so the handler
					// stays inactive.
					throw new MissingMethodException(sourceType.ToString(), eventName);
				}
				sourceEventInfoLookup[key] = eventInfo;
				return eventInfo;
			}

			public void StartHandling(DependencyObject eventSource, string triggerEventName)
			{
				if (IsActive)
				{
					throw new InvalidOperationException("Must stop handling before starting anew");
				}
				EventSource = eventSource;
				SourceEventInfo = GetSourceEventInfo(EventSource.GetType(), triggerEventName);
				EventHandlerDelegate = Delegate.CreateDelegate(SourceEventInfo.EventHandlerType, this, EventHandlerMethodInfo);
				SourceEventInfo.AddEventHandler(EventSource, EventHandlerDelegate);
				IsActive = true;
			}

			public void StopHandling()
			{
				if (IsActive)
				{
					IsActive = false;
					SourceEventInfo.RemoveEventHandler(EventSource, EventHandlerDelegate);
					EventHandlerDelegate = null;
					SourceEventInfo = null;
					EventSource = null;
				}
			}

			public void OnInvoke(object sender, RoutedEventArgs routedEventArgs)
			{
				// Events arriving after StopHandling are ignored; a sender that is not a
				// FrameworkElement is passed on as null.
				if (IsActive)
				{
					FrameworkElement e = sender as FrameworkElement;
					triggerContext.ToggleDisplayState(e);
				}
			}
		}

		private string m_eventName;

		private TriggerEventHandler m_handler;

		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(DependencyObject), typeof(DisplayEventTrigger), new PropertyMetadata(delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DisplayEventTrigger)d).OnSourceChanged();
		}));

		public DependencyObject Source
		{
			get
			{
				return (DependencyObject)GetValue(SourceProperty);
			}
			set
			{
				SetValue(SourceProperty, value);
			}
		}

		private void OnSourceChanged()
		{
			// Stopping first keeps StartHandling from throwing when a new non-null Source replaces
			// an active one; a null Source is unsubscribed by UpdateHandler instead.
			if (Source != null && m_handler != null && m_handler.IsActive)
			{
				m_handler.StopHandling();
			}
			UpdateHandler();
		}

		public string EventName
		{
			get
			{
				return m_eventName;
			}
			set
			{
				if (!(m_eventName == value))
				{
					if (m_eventName != null && m_handler != null && m_handler.IsActive)
					{
						m_handler.StopHandling();
					}
					m_eventName = value;
					UpdateHandler();
				}
			}
		}

		private void UpdateHandler()
		{
			if (m_handler != null)
			{
				DependencyObject source = Source;
				string eventName = EventName;
				if (source != null && eventName != null)
				{
					m_handler.StartHandling(source, eventName);
				}
				else
				{
					m_handler.StopHandling();
				}
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			m_handler = new TriggerEventHandler(base.AssociatedObject as TriggerContext);
			UpdateHandler();
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			m_handler.StopHandling();
			m_handler = null;
		}
	}
}
