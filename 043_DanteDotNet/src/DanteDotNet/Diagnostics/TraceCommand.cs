/*
 * Implements the TRACE command, which toggles tracing of control, monitoring and metering messages
 * received by the shared ConMon client. Each TraceToggle pairs a name and switch letter with an
 * on/off flag and delegates that add or remove a static print handler on the matching client
 * event. The handlers name the sending device via UncheckDeployment and trace the event args at
 * Verbose level.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;
using static System.Diagnostics.TraceEventType;
using CmdBase       = PRIRORA.CmdInterp.CmdBase;

namespace DanteDotNet.Diagnostics
{

	internal sealed class TraceCommand : Command
	{
		/// <summary>
		/// One entry per message kind. The array also supplies the command's switches and the state
		/// listing, so an entry added here appears in both.
		/// </summary>
		private readonly TraceToggle[] traceToggles = 
		{
			new TraceToggle( "control",    'c' )
			                 { Subscribe   = delegate { DanteAPI.ConMonClient.ReceivedControlMessage    += PrintControl;    },
			                   Unsubscribe = delegate { DanteAPI.ConMonClient.ReceivedControlMessage    -= PrintControl;    } },
			new TraceToggle( "monitoring", 'm' )
			                 { Subscribe   = delegate { DanteAPI.ConMonClient.ReceivedMonitoringMessage += PrintMonitoring; }, 
			                   Unsubscribe = delegate { DanteAPI.ConMonClient.ReceivedMonitoringMessage -= PrintMonitoring; } },
			new TraceToggle( "metering",   'e' )
			                 { Subscribe   = delegate { DanteAPI.ConMonClient.ReceivedMeteringMessage   += PrintMetering;   }, 
			                   Unsubscribe = delegate { DanteAPI.ConMonClient.ReceivedMeteringMessage   -= PrintMetering;   } },
		};

		static void PrintControl( object _, ControlMessageEventArgs e )
		{
			string txDevice = UncheckDeployment( e.Message.Head );
			Trace.TraceEvent( Verbose, 0, "{0} sent {1}", txDevice, e);
		}

		static void PrintMonitoring( object _, MonitoringMessageEventArgs e )
		{
			string txDevice = UncheckDeployment( e.Message.Head );
			Trace.TraceEvent( Verbose, 0, "{0} sent {1}", txDevice, e);
		}

		static void PrintMetering( object _, MeteringMessageEventArgs e )
		{
			string txDevice = UncheckDeployment( e.MeteringMessage.Head );
			Trace.TraceEvent( Verbose, 0, "{0} sent {1}", txDevice, e);
		}

		/// <summary>
		/// Returns the name of the first valid device whose id equals the head's SourceDeviceId, or
		/// "unknown device". Devices whose id can't be read are skipped, and the list is scanned
		/// once per message.
		/// </summary>
		public static string UncheckDeployment( DanteFacade.ConMon.MessageHead mHead )
		{
			PriroraAssert.Assert( mHead != null );
			var sourceDeviceId = mHead.SourceDeviceId;
			var device = DanteFacade.Browsing.Device.GetAllValidDevices().FirstOrDefault( d =>
			{
				var deviceId = d.SafelyGetDeviceId();
				return deviceId != null && deviceId.Equals( sourceDeviceId );
			} );
			return device == null ? "unknown device" : device.Name;
		}

		public override CmdBase Cmd => new Cmd
		(
			"TRACE",
			"Configure tracing of RX ConMon messages to " + Trace.Name + "; omit all args to " +
			"see tracing configuration.",
			ExecuteTrace,
			traceToggles.Select( toggle => toggle.ToArgument() ).ToArray()
		);

		void ExecuteTrace( UserArgumentValues get )
		{
			// Refuses to act without a client, since every toggle works through
			// DanteAPI.ConMonClient.
			if ( !DanteAPI.ConMonClientExists )
			{
				Console.WriteLine( "Error: no client to target for tracing." );
				return;
			}
			// Toggles named in the arguments are selected by Name. If none is named, the state of
			// all toggles is printed and nothing changes.
			var argProvided = traceToggles.Where( md => get.ArgumentIsPresent( md.Name ) ).ToArray();
			if ( argProvided.Length == 0 )
			{
				PrintState();
				return;
			}

			foreach ( var ct in argProvided ) { ct.Toggle(); }
		}
		void PrintState()
		{
			foreach ( var c in traceToggles) { Console.WriteLine(c); }
		}

		/// <summary>
		/// Repetetive code?  There are no laws against repetitiveness.
		/// </summary>
		private class TraceToggle
		{
			private readonly string _name;
			private readonly char _shortName;
			private bool      _tracingState;
			public TraceToggle( string name, char shortName )
			{
				_name      = name;
				_shortName = shortName;
			}
			bool TracingState
			{
				get => _tracingState;
				set => _tracingState = value;
			}
			/// <summary>
			/// The flip happens before the check, so a toggle that was off subscribes and one that
			/// was on unsubscribes.
			/// </summary>
			public void Toggle()
			{
				TracingState = !TracingState;
				if (TracingState)
				{
					Subscribe();
				}
				else
				{
					Unsubscribe();
				}
			}
			string Description => $"Toggle tracing of {Name} messages.";
			public string Name => _name;
			public Argument ToArgument()
			{
				return new SwitchArgument( _shortName, Name, Description );
			}
			public Action Subscribe { get; set; }
			public Action Unsubscribe { get; set; }
			/// <summary>
			/// Printed by PrintState, e.g. "Tracing metering: True".
			/// </summary>
			public override string ToString()
			{
				return $"Tracing {Name}: {TracingState}";
			}
		}
	}
}
