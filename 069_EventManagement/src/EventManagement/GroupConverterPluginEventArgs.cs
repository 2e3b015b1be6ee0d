/*
 * Turns activity on a routed GPI input into the boolean status of an event source, and saves and
 * restores its action and inversion settings. Build creates a GpiSignalDest on the parent routing
 * id, subscribes to its activity and registers it in the local trigger registry under this event's
 * routing id; Destroy reverses all three. Each detected change is read from the first GPI in the
 * collection. It is passed through a small state machine chosen by the configured action, which
 * also uses the time since the last tracked edge and the state saved at that edge. Settings come
 * from a memento or from settings args, and CreateMemento and CollateEventArgs write them back
 * out.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.EventManagement;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "TODO: Fix this" )]
    internal class GroupConverterPluginEventArgs : EventSourceHost
    {
        /// <summary>
        /// Null until Build and again after Destroy, so GetRoutable returns null outside that span.
        /// </summary>
        private GpiSignalDest m_signalDest;

        /// <summary>
        /// Selects the branch taken in OnDetectedActivity; UpdateData may remap values loaded from
        /// older data.
        /// </summary>
        private GpiInputAction m_action = GpiInputAction.On;
        private bool m_inverted;

        /// <summary>
        /// Stopwatch tick count of the last edge handled by the tracking branch; heldLong is
        /// measured from it.
        /// </summary>
        private long m_lastTimestamp;
        /// <summary>
        /// Status saved just before the last tracked edge; the hold actions restore its opposite on
        /// release.
        /// </summary>
        private bool m_previousState;

        public GroupConverterPluginEventArgs( int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource )
            : base( eventRoutingId, parentRoutingId, traceSource )
        {
            
        }

        private readonly bool m_isRoutable = true;

        protected override string DebugTracableTypeName => "GpiInputEventSourceHost";
        
        public override bool IsRoutable => m_isRoutable;
        
        public override IRoutable GetRoutable()
        {
            return m_signalDest;
        }

        public override void Build()
        {
            // Tearing down first means a repeated Build leaves one registered destination and one
            // handler, not two.
            Destroy();
            base.Build();
            
            m_signalDest = new GpiSignalDest( m_parentRoutingId, 1 );
            m_signalDest.DetectedActivity += OnDetectedActivity;
            
            // Registers the destination under the Event sub-host and this event's routing id so
            // routed GPI signals reach it.
            LocalTriggerIORegistry.Instance.RegisterRange( new TriggerSlotIORange( SubHostID.Event, m_eventRoutingId ) { Dests = new[] { m_signalDest } } );
        }

        public override void Destroy()
        {
            if ( m_signalDest != null )
            {
                // The range is rebuilt from the same routing id and destination that Build
                // registered.
                LocalTriggerIORegistry.Instance.DeregisterRange(new TriggerSlotIORange( SubHostID.Event, m_eventRoutingId ) { Dests = new[] { m_signalDest } } );
                m_signalDest.DetectedActivity -= OnDetectedActivity;    
                m_signalDest = null;
            }
            base.Destroy();
        }

        private void OnDetectedActivity( object sender, GpiInputEventArgs e )
        {
            TraceEvent( TraceEventType.Information, 0, "Detected GPI Activity" );

            // Data that is not a GpiCollection, an empty list, or a first GPI in the Unknown state
            // leaves the status untouched.
            GpiCollection gpis = e.Data as GpiCollection;
            if( gpis != null )
            {
                Gpi gpi = gpis.GpiList.FirstOrDefault();
                if( gpi != null && gpi.Status != Gpi.State.Unknown )
                {
                    bool active = m_inverted ? (gpi.Status == Gpi.State.Off) : (gpi.Status == Gpi.State.On);
                    // Elapsed Stopwatch ticks are compared with PressHoldDuration converted from
                    // milliseconds to ticks; e.g. with a frequency of 10,000,000 and a duration of
                    // 500 the threshold is 5,000,000 ticks, half a second.
                    bool heldLong = (System.Diagnostics.Stopwatch.GetTimestamp() - m_lastTimestamp) > ((System.Diagnostics.Stopwatch.Frequency * MouseTouchSettings.PressHoldDuration) / 1000.0);
                    bool status = CurrentStatus is BoolValueEventArgs && ((BoolValueEventArgs)(CurrentStatus)).BoolValue;

                    // Example for MomentaryOnHold starting off: a press takes the last branch,
                    // saving false and setting true; a quick release then sets !false, so the
                    // status stays on; a release after a long hold takes the last branch again and
                    // follows the input to off.
                    if ( m_action == GpiInputAction.On )
                    {
                        // The On action toggles on each active edge and ignores inactive edges,
                        // since no other branch runs for it.
                        if(active)
                        {
                            // Inverted
                            status = !status;
                        }
                    }
                    else if ( m_action == GpiInputAction.MomentaryOnHold && !active && !heldLong )
                    {
                        // Short release: restores the opposite of the state saved at the press.
                        status = !m_previousState;
                    }
                    else if( m_action == GpiInputAction.LatchOnHold && !active && heldLong )
                    {
                        // Release after a long hold: the same restore as the momentary case.
                        status = !m_previousState;
                    }
                    else
                    {
                        // Tracking the state of this action is on.
	                    m_previousState = status;
                        
                        // Other actions, every press, and releases that fail their hold test
                        // follow the input level directly.
                        status = ( gpi.Status == Gpi.State.On );
                        if ( m_inverted )
                        {
                            // Inverted
                            status = !status;
                        }
                        
                        // Restarts the hold timing, so heldLong is measured from this edge.
                        m_lastTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                    
                    SetCurrentStatus( status ? BoolValueEventArgs.True : BoolValueEventArgs.False );
                }
            }
        }

	    public override void InvokeTest( bool on )
	    {
		    // Simulates a single GPI with id 1 and feeds it through the same handler as real
		    // activity, so the action and inversion still apply.
		    GpiInputEventArgs eventArgs = new GpiInputEventArgs(
			    new GpiCollection(
				    new Gpi( 1, on ? Gpi.State.On : Gpi.State.Off ) ) );
		    OnDetectedActivity( m_signalDest, eventArgs );
	    }

	    public override void ConfigureFromMemento( PRIRORA.EventManagement.EventModuleHost.EventModuleHostMemento memento, Event owner )
	    {
	        base.ConfigureFromMemento(memento, owner);

		    // Only a GpiInputEventMemento carries the action and inversion; other memento types
		    // leave them unchanged.
		    GpiInputEventMemento concreteMemento = memento as GpiInputEventMemento;
            if ( concreteMemento != null )
            {
	            m_action = concreteMemento.GpiAction;
                m_inverted = concreteMemento.Inverted;
            }
	    }

	    public override void ConfigureFromEventArgs( EventModuleSettingsValueEventArgs args, Event owner )
	    {
		    base.ConfigureFromEventArgs( args, owner );

		    // Only GPI settings args change the action and inversion; other args go to the base
		    // only.
		    GpiEventSourceSettingsValueEventArgs concreteArgs = args as GpiEventSourceSettingsValueEventArgs;
		    if( concreteArgs != null )
		    {
			    m_action = concreteArgs.Action;
			    m_inverted = concreteArgs.Inverted;
		    }
	    }

	    public override PRIRORA.EventManagement.EventModuleHost.EventModuleHostMemento CreateMemento()
	    {
		    // The argument order must match the memento constructor; SourceIsEventTally fills the
		    // base event-tally flag.
		    return new GpiInputEventMemento(
			    m_eventRoutingId,
			    m_parentRoutingId,
			    m_action,
			    m_inverted,
			    SourceStatusIsIgnored,
			    SourceIsEventTally );
	    }

	    public override EventModuleSettingsValueEventArgs CollateEventArgs()
	    {
		    return new GpiEventSourceSettingsValueEventArgs(
			    m_eventRoutingId,
			    m_parentRoutingId,
			    IsEnabled,
			    CurrentStatusBool,
			    m_action,
			    m_inverted,
			    SourceStatusIsIgnored,
			    SourceIsEventTally );
	    }

	    public override void UpdateData( int oldMajorVersion, int oldMinorVersion )
	    {
		    // Applies to data saved at version 1.1 or earlier, e.g. 0.9 or 1.1 but not 1.2 or 2.0.
		    if( oldMajorVersion < 1 || ( oldMajorVersion == 1 && oldMinorVersion <= 1 ) )
		    {
			    // The else-if keeps an Off value that has just become On from being remapped again
			    // to OnOff in the same call.
			    if( m_action == GpiInputAction.Off )
			    {
				    m_action = GpiInputAction.On;
			    }
			    else if( m_action == GpiInputAction.On )
			    {
				    m_action = GpiInputAction.OnOff;
			    }
		    }
	    }

        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Maintainability", "CA1812", Justification = "Deserialized through reflection" )]
        [Serializable]
        [ProtoBuf.ProtoContract]
        public class GpiInputEventMemento : EventSourceHostMemento
        {
            /// <summary>
            /// Protobuf field numbers identify stored data, so they must stay stable for saved
            /// mementos to load.
            /// </summary>
            [ProtoBuf.ProtoMember( 1 )] private readonly GpiInputAction action;
            [ProtoBuf.ProtoMember( 2 )] private readonly bool inverted;

            /// <summary>
            /// Deserialization ctor
            /// </summary>
            public GpiInputEventMemento()
            {
            }

            /// <summary>
            /// The base receives the event-tally flag and false for its last flag.
            /// </summary>
            public GpiInputEventMemento(
                int receiverInstance,
                int senderInstance,
                GpiInputAction action,
                bool inverted,
                bool ignored,
                bool becomesEventTally )
                : base(
                    receiverInstance,
                    senderInstance,
                    ignored,
                    becomesEventTally,
                    false )
            {
                this.action = action;
                this.inverted = inverted;
            }

            public GpiInputAction GpiAction
            {
                get
                {
                    return action;
                }
            }

            public bool Inverted
            {
                get
                {
                    return inverted;
                }
            }
        }
    }
}
