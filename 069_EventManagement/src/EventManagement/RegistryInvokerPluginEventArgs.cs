/*
 * Turns incoming MIDI messages that match a configured message into the boolean status of an event
 * source. Build creates a MidiSignalDest on the parent routing id, subscribes to its messages and
 * registers it under this event's routing id; Destroy deregisters and unsubscribes. A matching
 * message sets the status true. In pulse mode a one-shot timer sets it back to false after a fixed
 * delay, while otherwise a matching note-off or a panic message clears it. The timer is created,
 * restarted and disposed under a lock because its callback runs on a thread-pool thread.
 * Configuration loads the message, the all-channels flag and pulse mode, and cancels any pending
 * timer.
 */
using System;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.EventManagement;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "TODO: Fix this" )]
    internal class RegistryInvokerPluginEventArgs : EventSourceHost
    {
        /// <summary>
        /// Null until the first Build; GetRoutable returns it.
        /// </summary>
        private MidiSignalDest m_signalDest;

        /// <summary>
        /// The message to match; while it is null both match tests return false.
        /// </summary>
        private PRIRORA.NetworkTypes.MidiLib.MidiMessage m_message;
        private bool m_allChannels;
        /// <summary>
        /// When true the status is released by the timer rather than by a note-off.
        /// </summary>
        private bool pulseFire;

        /// <summary>
        /// One-shot System.Threading timer; only StartTimer and StopTimer touch it, both under lck.
        /// </summary>
        private Timer timer;
        private readonly object lck = new object();
        /// <summary>
        /// Pulse length in milliseconds, shared by all instances.
        /// </summary>
        private static uint m_releaseTime = 500;
	    
        public RegistryInvokerPluginEventArgs( int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource )
            : base( eventRoutingId, parentRoutingId, traceSource )
        {
            // New sources default to matching any channel and to pulse mode.
            m_allChannels = true;
            pulseFire = true;
        }
        
        protected override string DebugTracableTypeName => "MidiInputEventSourceHost";

        private readonly bool m_isRoutable = true;
        
        public override bool IsRoutable => m_isRoutable;
        
        public override IRoutable GetRoutable()
        {
            return m_signalDest;
        }

        public override void Build()
        {
            // Tearing down first keeps repeated Build calls from registering and subscribing
            // twice.
            Destroy();
            base.Build();
            
            m_signalDest = new MidiSignalDest( m_parentRoutingId );
            m_signalDest.DetectedMessage += OnDetectedMessage;

            LocalTriggerIORegistry.Instance.RegisterRange( new TriggerSlotIORange( SubHostID.Event, m_eventRoutingId ) { Dests = new[] { m_signalDest } } );
        }

        public override void Destroy()
        {
            if ( m_signalDest != null )
            {
                LocalTriggerIORegistry.Instance.DeregisterRange(new TriggerSlotIORange( SubHostID.Event, m_eventRoutingId ) { Dests = new[] { m_signalDest } } );
                m_signalDest.DetectedMessage -= OnDetectedMessage;
            }
            base.Destroy();
        }
	    
        /// <summary>
        /// Example: a configured NoteOff for note 60 matches any NoteOff for note 60 regardless of
        /// its other bytes; other commands must equal the configured message, on any channel when
        /// m_allChannels is set.
        /// </summary>
        private bool IsMessageMatch( MidiMessage newMessage )
	    {
		    if( newMessage == null || m_message == null )
		    {
			    return false;
		    }
		        
		    // Channel differences only matter when not responding to all channels.
		    if( newMessage.Channel != m_message.Channel && !m_allChannels )
		    {
			    return false;
		    }

			if( m_message.GetCommand() == MidiMessage.Command.NoteOff )
            {
                if( newMessage.GetCommand() != MidiMessage.Command.NoteOff )
                {
                    return false;
                }

                if( newMessage.GetNote() != m_message.GetNote() )
                {
                    return false;
                }

                return true;
            }
            else if ( m_allChannels )
            {
	            return newMessage.SameMessageAnyChannel( m_message );
            }
            else
            {
	            // Exact comparison, channel included.
	            return newMessage.CompareTo( m_message ) == 0;
            }
        }
        
        /// <summary>
        /// Decides whether a message ends a held note: a reset, an all-sound-off or all-notes-off
        /// control change, a NoteOff for the configured note, or a NoteOn with velocity 0 for it,
        /// which MIDI treats as a note-off.
        /// </summary>
        private bool IsNoteOffMatchingNoteInMessage( MidiMessage newMessage )
	    {
		    if( newMessage == null || m_message == null )
		    {
			    return false;
		    }

            // Checked before the channel test, so a reset on any channel releases.
            if( newMessage.GetCommand() == MidiMessage.Command.SystemReset )
            {
                // Panic messages etc. should transmit out
                return true;
            }

		    if( newMessage.Channel != m_message.Channel && !m_allChannels )
		    {
			    return false;
		    }
		        
            // Only a NoteOn configuration has a note to release.
            if( m_message.GetCommand() != MidiMessage.Command.NoteOn )
            {
                return false;
            }
            
		    if( newMessage.GetCommand() != MidiMessage.Command.NoteOn && newMessage.GetCommand() != MidiMessage.Command.NoteOff )
		    {
                // Check for panic messages
                if( newMessage.IsControlChangeAllSoundOff() || newMessage.IsControlChangeAllNotesOff() )
                {
			        return true;
                }
                
			    return false;
		    }

		    if( newMessage.GetNote() != m_message.GetNote() )
		    {
			    return false;
		    }

		    if( m_message.GetCommand() == MidiMessage.Command.NoteOn )
		    {
			    if( newMessage.GetCommand() == MidiMessage.Command.NoteOff )
			    {
				    return true;
			    }
			    else if( newMessage.GetCommand() == MidiMessage.Command.NoteOn && newMessage.GetVelocity() == 0 )
			    {
				    return true;
			    }
		    }

		    return false;
	    }
        
        private void OnDetectedMessage( object sender, MidiInputEventArgs e )
        {
            // A match always sets true; in pulse mode it also starts or restarts the release
            // timer, so repeated matches keep the status on until 500 ms after the last one.
            if( IsMessageMatch( e.Data as MidiMessage ) )
            {
	            SetCurrentStatus( BoolValueEventArgs.True );
	            if ( pulseFire )
	            {
		            StartTimer();
	            }
            }
            else if( !pulseFire && IsNoteOffMatchingNoteInMessage( e.Data as MidiMessage ) )
            {
	            // Outside pulse mode a release cancels any timer and sets false; in pulse mode
	            // release messages are ignored.
	            StopTimer();
	            SetCurrentStatus( BoolValueEventArgs.False );
            }
        }

        /// <summary>
        /// Called from the timer callback on a thread-pool thread.
        /// </summary>
        internal void ReleasePulse()
        {
	        SetCurrentStatus( BoolValueEventArgs.False );
        }

        public override void InvokeTest( bool on )
        {
            MidiInputEventArgs eventArgs;
            if( on )
            {
                // On feeds the configured message itself.
                eventArgs = new MidiInputEventArgs( m_message );
            }
            else
            {
                // Off builds the opposite note command on the same channel and note; for a NoteOn
                // configuration this is a NoteOff that releases when not pulsing, while for a
                // NoteOff configuration the NoteOn matches neither test and the status stays as it
                // is.
                eventArgs = new MidiInputEventArgs( MidiMessage.BuildCommonMessage( 
                    m_message.GetCommand() == MidiMessage.Command.NoteOn ? MidiMessage.Command.NoteOff : MidiMessage.Command.NoteOn,
                    m_message.Channel, 
                    m_message.GetNote(),
                    ( byte ) 1, 
                    ( byte ) 0, ( byte ) 0, ( byte ) 0 ) );
            }
            OnDetectedMessage( m_signalDest, eventArgs );
        }

        public override void ConfigureFromMemento( PRIRORA.EventManagement.EventModuleHost.EventModuleHostMemento memento, Event owner )
        {
            base.ConfigureFromMemento( memento, owner );

	        MidiInputEventMemento concreteMemento = memento as MidiInputEventMemento;
            if( concreteMemento != null )
            {
                m_message = concreteMemento.Message;
                m_allChannels = concreteMemento.AllChannels;
	            pulseFire = concreteMemento.PulseFire;
	            // Marks the source as loaded; the memento holds no creation type of its own.
	            CreationType = ModuleCreationType.Loaded;
				
                // Cancels a pending release from the previous settings; the current status is not
                // changed here.
                StopTimer();
            }
        }

        public override void ConfigureFromEventArgs( EventModuleSettingsValueEventArgs args, Event owner )
        {
            base.ConfigureFromEventArgs( args, owner );
            
            MidiEventSourceSettingsValueEventArgs concreteArgs = args as MidiEventSourceSettingsValueEventArgs;
            if( concreteArgs != null )
            {
                m_message = concreteArgs.Message;
                m_allChannels = concreteArgs.RespondToAllChannels;
	            pulseFire = concreteArgs.PulseFire;
	            
                StopTimer();
            }
        }

	    public void ConfigureFromEventArgs( EventModuleSettingsValueEventArgs args, Event owner, ModuleCreationType moduleCreationType )
	    {
		    // Unknown leaves the current creation type in place.
		    if( moduleCreationType != ModuleCreationType.Unknown )
		    {
			    CreationType = moduleCreationType;
		    }

		    ConfigureFromEventArgs( args, owner );
	    }

	    public override PRIRORA.EventManagement.EventModuleHost.EventModuleHostMemento CreateMemento()
	    {
		    return new MidiInputEventMemento(
			    m_eventRoutingId,
			    m_parentRoutingId,
			    m_message,
			    m_allChannels,
			    pulseFire,
			    SourceStatusIsIgnored,
			    SourceIsEventTally
			    );
	    }
	    
	    public override EventModuleSettingsValueEventArgs CollateEventArgs()
	    {
		    // Unlike the memento, the settings args also carry the creation type.
		    return new MidiEventSourceSettingsValueEventArgs(
			    m_eventRoutingId,
			    m_parentRoutingId,
			    IsEnabled,
			    CurrentStatusBool,
			    m_message,
			    m_allChannels,
			    pulseFire,
			    SourceStatusIsIgnored,
			    SourceIsEventTally,
			    this.CreationType );
	    }

        private void StopTimer()
        {
            lock( lck )
            {
                this.timer?.Dispose();
                this.timer = null;
            }
        }
        
        private void StartTimer()
        {
            lock( lck )
            {
                // Creates the timer on first use; later starts reschedule it instead of making
                // another.
                if( this.timer == null )
                {
                    // Fires once after m_releaseTime milliseconds; Timeout.Infinite as the period
                    // disables repeats.
                    this.timer = new Timer( TimerCallback, null, m_releaseTime, Timeout.Infinite );
                }
                else
                {
                    this.timer.Change( m_releaseTime, Timeout.Infinite );
                }
            }
        }

        private void TimerCallback( object state )
        {
            try
            {
                // Exceptions are caught here because an unhandled one in a thread-pool timer
                // callback would end the process.
                this.ReleasePulse();
            }
            catch( Exception )
            {
                // Don't want to crash if there was a timing issue that would cause these to fail
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Maintainability", "CA1812", Justification = "Deserialized through reflection" )]
        [Serializable]
        [ProtoBuf.ProtoContract]
        public class MidiInputEventMemento : EventSourceHostMemento
        {
            /// <summary>
            /// Protobuf field numbers 1 to 3 must stay stable for stored data to load.
            /// </summary>
            [ProtoBuf.ProtoMember( 1 )] private readonly MidiMessage message;
            [ProtoBuf.ProtoMember( 2 )] private readonly bool allChannels;
            [ProtoBuf.ProtoMember( 3 )] private readonly bool pulseFire;

            /// <summary>
            /// DeserializationC tor
            /// </summary>
            public MidiInputEventMemento()
            {
            }

            /// <summary>
            /// The base gets the event-tally flag and false for its last flag, as in the GPI
            /// memento.
            /// </summary>
            public MidiInputEventMemento(
                int receiverInstance,
                int senderInstance, 
                MidiMessage message,
                bool allChannels,
	            bool pulseFire,
	            bool ignored,
	            bool becomesEventTally )
                : base(
                    receiverInstance,
                    senderInstance,
                    ignored,
                    becomesEventTally,
                    false )
            {
                this.message = message;
                this.allChannels = allChannels;
                this.pulseFire = pulseFire;
            }

            public MidiMessage Message
            {
                get
                {
                    return this.message;
                }
            }

            public bool AllChannels
            {
                get
                {
                    return this.allChannels;
                }
            }

	        public bool PulseFire
	        {
		        get
		        {
			        return this.pulseFire;
		        }
	        }
        }
    }
}
