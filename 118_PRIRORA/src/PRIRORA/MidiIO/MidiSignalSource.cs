/*
 * A one-component MIDI source that turns output action settings into MIDI input events and raises
 * them on GeneratedActivity. Subscribers sit in one delegate field, which is updated without locks
 * through compare-exchange retry loops. Raising an event reads a snapshot of that field, and
 * disposal clears it. When SendToAllChannels is set, one event is raised for each of the 16
 * channels.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using System;
using System.Threading;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.MidiIO
	{
	public class MidiSignalSource : FixedConfigurationIO, IMidiSource
		{
		public const int ComponentCount = 1;

		public MidiSignalSource( int index )
			: base( index, ComponentCount )
			{
			}

		protected override void Dispose( bool disposing )
			{
			try
				{
				if( disposing )
					{
					// Subscribers are dropped before base disposal, and the finally block still
					// runs base disposal if this step throws.
					generatedActivityHandlers = null;
					}
				}
			finally
				{
				base.Dispose( disposing );
				}
			}

		private EventHandler<MidiInputEventArgs> generatedActivityHandlers;
		public event EventHandler<MidiInputEventArgs> GeneratedActivity
			{
			add
				{
				EventHandler<MidiInputEventArgs> currentListener = generatedActivityHandlers;
				// The new list is built from a snapshot and stored only if the field still holds
				// that snapshot; otherwise another thread changed it, so the loop retries with the
				// value it found.
				while( true )
					{
					EventHandler<MidiInputEventArgs> newListener = (EventHandler<MidiInputEventArgs>)Delegate.Combine( currentListener, value );
					EventHandler<MidiInputEventArgs> jumped = Interlocked.CompareExchange( ref generatedActivityHandlers, newListener, currentListener );
					if( object.ReferenceEquals( jumped, currentListener ) )
						break;

					currentListener = jumped;
					}
				}
			remove
				{
				EventHandler<MidiInputEventArgs> currentListener = generatedActivityHandlers;
				while( true )
					{
					EventHandler<MidiInputEventArgs> newListener = (EventHandler<MidiInputEventArgs>)Delegate.Remove( currentListener, value );
					EventHandler<MidiInputEventArgs> jumped = Interlocked.CompareExchange( ref generatedActivityHandlers, newListener, currentListener );
					if( object.ReferenceEquals( jumped, currentListener ) )
						break;

					currentListener = jumped;
					}
				}
			}

		private void OnGeneratedActivity( MidiInputEventArgs midiMessage )
			{
			// The local copy keeps a concurrent removal to null from landing between the check and
			// the call.
			EventHandler<MidiInputEventArgs> listener = generatedActivityHandlers;
			if( listener != null )
				listener( this, midiMessage );
			}

		/// <summary>
		/// For example, index 3 gives "Output 3".
		/// </summary>
		string IRoutable.RouteName => "Output " + Index.ToString();
		RoutingAssignerArgs.RoutingPoint IRoutable.RoutingPoint => RoutingAssignerArgs.RoutingPoint.Source;

		public void GenerateOutput( MidiOutputActionEventArgs midiOutputActionSettings )
			{
			MidiMessage message = midiOutputActionSettings.Message;
			if( midiOutputActionSettings.SendToAllChannels )
				{
				// A byte running from 0 to 0xf inclusive raises 16 events.
				for( byte channel = 0; channel <= 0xf; ++channel )
					{
					// Each copy is cloned from the previous one and set to the current channel.
					message = message.CloneOnChannel( channel );
					OnGeneratedActivity( new MidiInputEventArgs( message ) );
					}
				}
			else
				{
				OnGeneratedActivity( new MidiInputEventArgs( message ) );
				}
			}
		}
	}
