/*
 * Makes a user key into an event source: it creates an event trigger assigner function for this
 * event's routing id, turns its press and release reports into the event's boolean status, and
 * keeps the key's legend and LED in step with the owning event. Build creates the function and, if
 * the event can be found, attaches to it. AttachToEvent wires the event's name and tally changes
 * and the function's trigger. Destroy clears the function's validity, legends and handler and
 * drops the event subscriptions, so a later Build starts again. The press handler uses the same
 * hold-based state machine as the GPI source, keyed by the configured UserKeyAction.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "TODO: Fix this" )]
    internal class ImageTreePluginEventArgs : PRIRORA.EventManagement.EventSourceHost
    {
        /// <summary>
        /// Defaults to Once, which toggles the status on each press.
        /// </summary>
        private PRIRORA.NetworkTypes.Events.UserKeyAction m_action = PRIRORA.NetworkTypes.Events.UserKeyAction.Once;
        /// <summary>
        /// Created in Build and dropped in Destroy; several members check it for null because they
        /// may run outside that span.
        /// </summary>
        private PRIRORA.EventManagement.EventTriggerAssignerFunction m_function;
        /// <summary>
        /// The owning event; AttachToEvent asserts it is null before a different owner is set.
        /// </summary>
        private PRIRORA.EventManagement.Event m_event;
        /// <summary>
        /// Timestamp and saved state used by the hold actions in OnTriggered, in the same way as
        /// the GPI source.
        /// </summary>
        private long m_lastTimestamp;
        private bool m_previousState;

        public ImageTreePluginEventArgs( int eventRoutingId, int parentRoutingId, PRIRORA.Severity.SeverityTraceSource traceSource )
            : base( eventRoutingId, parentRoutingId, traceSource )
        {
        }
        
        protected override string DebugTracableTypeName => "UserKeyEventSourceHost";

        private void AttachToEvent( PRIRORA.EventManagement.Event owner )
        {
            // Attaching to the same owner again does nothing, so repeated configuration calls
            // don't add handlers twice.
            if( m_event != owner )
            {
                PriroraAssert.Assert( this.m_event == null,
                    "UserKeyEventSource attaching to new event, but already attached to a different event" );

                m_event = owner;

                // If the function does not exist yet, the owner is only recorded and nothing is
                // subscribed.
                if ( m_function != null && m_event != null )
                {
                    m_event.NameChanged += OnEventNameChanged;

                    // Called directly so the key shows the current name at once instead of after
                    // the next rename.
                    OnEventNameChanged( m_event, null );
                    
                    m_event.EventTallyStateChanged += OnEventTallyStateChanged;

                    // Both validities are set to BoolValue here and reset to None in Destroy.
                    m_function.SetInputValidity( PRIRORA.NetworkTypes.InputValidity.BoolValue, true );
                    m_function.SetOutputValidity( PRIRORA.NetworkTypes.OutputValidity.BoolValue, true );
                    m_function.Triggered += OnTriggered;
                }
            }
        }

        public override void Build()
        {
            base.Build();
            
            // Keeps an existing function, so a second Build doesn't create another.
            if( m_function == null )
            {
                m_function =
                    Singleton<EventManager>.Instance.CreateEventTriggerAssignerFunction( m_eventRoutingId, EventSourceType.UserKey, 0 );
            }
            
            // Looks the event up by routing id only when no owner was attached through
            // configuration.
            if( m_event == null )
            {
                PRIRORA.EventManagement.Event evt = Singleton<EventManager>.Instance.FindEventByRoutingId( m_eventRoutingId );
                if( evt != null )
                {
                    AttachToEvent( evt );
                }
            }
        }

        private void OnEventTallyStateChanged( object sender, EventArgs e )
        {
            BoolValueEventArgs boolValueEventArgs = e as BoolValueEventArgs;
            if( boolValueEventArgs != null )
            {
	            // The LED follows the event tally whether or not the status does.
	            m_function?.SendToDisplays( boolValueEventArgs.BoolValue ? LedValueEventArgs.On : LedValueEventArgs.Off );

                // Only when following is enabled does the tally value become the source's own
                // status.
                if( SwitchFollowsEventTally )
                {
                    SetCurrentStatus( boolValueEventArgs );
                }
            }
        }

        private void OnEventNameChanged( object sender, EventArgs e )
        {
            if( m_event != null && m_function != null )
            {
                // Replaces the legends with the single event name.
                m_function.ReplaceLegends( new[] { m_event.Name }, true );
            }
        }

        public override void Destroy()
        {
            if( m_function != null )
            {
                // Validity is cleared before the handler is removed and the function dropped.
                m_function.SetOutputValidity( PRIRORA.NetworkTypes.OutputValidity.None, true );
                m_function.SetInputValidity( PRIRORA.NetworkTypes.InputValidity.None, true );
                m_function.ResetLegends();
                m_function.Triggered -= OnTriggered;
                m_function = null;
            }

            if( m_event != null )
            {
                // Both event handlers come off together, and the event is forgotten so Build can
                // look it up again.
                m_event.NameChanged -= OnEventNameChanged;
                m_event.EventTallyStateChanged -= OnEventTallyStateChanged;
                m_event = null;
            }

            base.Destroy();
        }

        private void OnTriggered( object sender, EventArgs e )
        {
            SwitchValueEventArgs concreteDataArgs = e as SwitchValueEventArgs;
            // Limbo is ignored; Released and ReleasedInLimbo are counted as a release.
            if( concreteDataArgs != null
                && concreteDataArgs.SwitchValue != SwitchEventType.Limbo )
            {
                // Released, ReleasedInLimbo and any other non-Limbo value count as a release.
                bool pressed = ( concreteDataArgs.SwitchValue == SwitchEventType.Pressed );

                // Elapsed time since the last tracked edge, compared with PressHoldDuration
                // converted from milliseconds to Stopwatch ticks.
                bool heldLong = (System.Diagnostics.Stopwatch.GetTimestamp() - m_lastTimestamp) >
                                        ((System.Diagnostics.Stopwatch.Frequency * MouseTouchSettings.PressHoldDuration) /
                                         1000.0);

                bool status = CurrentStatus is BoolValueEventArgs && ( (BoolValueEventArgs)CurrentStatus ).BoolValue;
	            
                // Once toggles on each press; the hold modes use the saved state in the same way
                // as the GPI source.
                if ( m_action == UserKeyAction.Once )
                {
                    // Once: each press flips the status; releases leave it as it is.
                    if(pressed)
                    {
                        // Inverted
                        status = !status;
                    }
                }
                else if ( m_action == PRIRORA.NetworkTypes.Events.UserKeyAction.Continuous && !pressed && !heldLong )
                {
                    // Continuous: a release before the hold time ends restores the opposite of the
                    // state saved at the press.
                    status = !m_previousState;
                }
                else if( m_action == PRIRORA.NetworkTypes.Events.UserKeyAction.EdgeIfHeld && !pressed && heldLong )
                {
                    // EdgeIfHeld: a release after the hold time restores the opposite of the saved
                    // state; a short release falls through and follows the key.
                    status = !m_previousState;
                }
                else
                {
                    // Tracking the state of this action is on.
                    m_previousState = status;
	                
                    // Other cases follow the key, e.g. a Continuous release after a long hold sets
                    // false.
                    status = pressed;
	                
                    // Restarts the hold timing from this edge.
                    m_lastTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
	            
                SetCurrentStatus( status ? BoolValueEventArgs.True : BoolValueEventArgs.False );
            }
        }

        public override void InvokeTest( bool on )
        {
	        // Without a function, before Build or after Destroy, a test does nothing.
	        if( m_function != null )
	        {
                // Uses the same shared press and release args that the handler checks for.
                OnTriggered( null, on ? SwitchValueEventArgs.Press : SwitchValueEventArgs.Release );
            }
        }

        public override void ConfigureFromMemento( PRIRORA.EventManagement.EventModuleHost.EventModuleHostMemento memento, Event owner )
        {
            base.ConfigureFromMemento( memento, owner );

            UserKeyEventMemento concreteMemento = memento as UserKeyEventMemento;
            if( concreteMemento != null )
            {
                // Only a UserKeyEventMemento causes attachment and sets the action; other types
                // only reach the base.
                this.AttachToEvent( owner );
	            
	            m_action = concreteMemento.Action;
            }
        }

        public override void ConfigureFromEventArgs( EventModuleSettingsValueEventArgs args, Event owner )
        {
            base.ConfigureFromEventArgs( args, owner );

            UserKeyEventSourceSettingsValueEventArgs concreteArgs = args as UserKeyEventSourceSettingsValueEventArgs;
            if( concreteArgs != null )
            {
                // Attaches to the owner before taking the action from the settings args.
                this.AttachToEvent( owner );
	            
                m_action = concreteArgs.Action;
            }
        }

	    public override PRIRORA.EventManagement.EventModuleHost.EventModuleHostMemento CreateMemento()
	    {
		    // Stores SwitchFollowsEventTally; the memento fixes the event-tally flag to false.
		    return new UserKeyEventMemento(
			    m_eventRoutingId,
			    m_parentRoutingId,
			    this.m_action,
			    SourceStatusIsIgnored,
			    SwitchFollowsEventTally );
	    }

	    public override EventModuleSettingsValueEventArgs CollateEventArgs()
	    {
		    // The settings args carry the live enabled flag and current status in addition to the
		    // stored settings.
		    return new UserKeyEventSourceSettingsValueEventArgs(
			    m_eventRoutingId,
			    m_parentRoutingId,
			    IsEnabled,
			    CurrentStatusBool,
			    m_action,
			    SourceStatusIsIgnored,
			    SwitchFollowsEventTally );
	    }

        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Maintainability", "CA1812", Justification = "Deserialized through reflection" )]
        [Serializable]
        [ProtoBuf.ProtoContract]
        public class UserKeyEventMemento : PRIRORA.EventManagement.EventSourceHost.EventSourceHostMemento
        {
            /// <summary>
            /// Protobuf field 1; the number must stay stable for stored data to load.
            /// </summary>
            [ProtoBuf.ProtoMember( 1 )] private readonly UserKeyAction action;

            /// <summary>
            /// Deserialization ctor
            /// </summary>
            public UserKeyEventMemento()
            {
            }

            /// <summary>
            /// The fourth base flag is false and the fifth carries followsEventTally, the reverse
            /// of the GPI and MIDI mementos.
            /// </summary>
            public UserKeyEventMemento(
                int receiverInstance,
                int senderInstance,
                UserKeyAction action,
                bool ignored,
                bool followsEventTally )
                : base(
                    receiverInstance,
                    senderInstance,
                    ignored,
                    false,
                    followsEventTally )
            {
                this.action = action;
            }

            public UserKeyAction Action
            {
                get
                {
                    return this.action;
                }
            }
        }
    }
}
