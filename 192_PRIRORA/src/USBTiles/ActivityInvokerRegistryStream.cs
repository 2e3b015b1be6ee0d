/*
 * Works as a switch labelled "Cal" that starts fader calibration through the tile manager on a
 * background task, then asks the device detector to redetect. A flag keeps a second run from
 * starting while one is in progress. The status message and log entry appear on every press.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.StatusBarLib;
using PRIRORA.USBTiles;
using PRIRORA.UtilsLib;

namespace USBTiles
{
	internal class ActivityInvokerRegistryStream : BoolGenericFunction
	{
		readonly TileManager tileManager;
		/// <summary>
		/// Cleared before a run starts and set again once calibration and redetection finish.
		/// </summary>
		bool           calibrationIdle            = true;

		public ActivityInvokerRegistryStream( string name , AssignerRegularity regularity , int controlGroup , int controlIndex , TileManager manager ) : base( BoolValueEventArgs.False , false )
		{
			// The switch assigner carries the name, regularity, control position and its single
			// label. Storage and grouping do nothing.
			SetFunctions( new SwitchGenericAssignerFunction( name , regularity , controlGroup , controlIndex , new[] {
				                                                                                                                   "Cal"
			                                                                                                                   } , this ) , new NoGenericStorage( this ) , new NoGenericGrouping( this ) );
			tileManager = manager;
		}

		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource( "CalibrateFadersSwitchFunction" , SourceLevels.Information );

		protected override void UpdateHardware()
		{
			StatusBar.SendMessage( new DebugMsgEventArgs( "Calibrating faders." ,MsgAssignerArgs.StatusMessageDuration.Confirm) );

			traceSource.TraceEvent( TraceEventType.Information , 0 , "User requested fader calibration" );

			// Presses during a run still show the message and trace above but start nothing.
			if( !calibrationIdle )
				return;

			calibrationIdle = false;

			Task.Run( (Action)RunCalibration ); // Thread needed because command execution should not be happening on the GUI thread.
		}

		void RunCalibration()
		{
			try
			{
				ThreadManager.AddAndSetDebugName( "CalibrateFadersSwitchFunction" );
				// Calibrate the faders
				tileManager.CalibrateFaders();
				// Prompt redetection so the serial library can restart its devices
				PriroraDeviceDetector.PromptRedetection();

				// Reached only when both calls return without throwing.
				calibrationIdle = true;
			}
			catch( Exception ex )
			{
				traceSource.TraceEvent( TraceEventType.Error , 0 , "UpdateHardware: {0}" , ex );
			}
			finally
			{
				// Runs on success and failure, removing the debug name set at the start.
				ThreadManager.ClearDebugName();
			}
		}
	}
}
