/*
 * Collects fader controllers for one tile and calibrates them on a background thread.
 * CalibrateFaders starts the thread, which steps every fader through
 * FaderController.NumCalibrationSteps positions and takes a reading after each move. If required,
 * it then asks the tile for touch calibration and waits for a signal. Finally it ends calibration
 * on each controller and passes the results to the store delegate. The controller list must be
 * filled before CalibrateFaders is first called. TouchCalibrationComplete and HandleTileDisconnect
 * release the touch wait through one shared event.
 */
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;


namespace PRIRORA.DeviceManagement
{
	public class TileFaderCalibrator : ICalibratesFaders, IDisposable
	{
		#region Member Variables

		private static readonly SeverityTraceSource S_Trace = new SeverityTraceSource("TileFaderCalibrator", SourceLevels.Information);

		private bool _inFaderCalibrationMode;
		private readonly PriroraDevice _tile;
		/// <summary>
		/// Set by TouchCalibrationComplete or HandleTileDisconnect to end the touch-calibration
		/// wait. It is reset before each request so that a stale signal cannot end the next wait
		/// early.
		/// </summary>
		private readonly AutoResetEvent _portStatus = new AutoResetEvent(false);
		private List<FaderController> _faderControllers;
		private readonly bool _touchCalibrationRequired;
		/// <summary>
		/// Set on the first CalibrateFaders call and never cleared. From then on the controller
		/// list is frozen, even with zero controllers or after the thread ends.
		/// </summary>
		private bool _calibrationStarted;
		/// <summary>
		/// True only while the thread waits on _portStatus, so HandleTileDisconnect signals only
		/// when a wait is actually pending.
		/// </summary>
		private bool _waitingForTouchCalibration;
		public delegate void StoreFaderCalibrationDelegate(string tileSerial, List<FaderController> faderControllers);

		private readonly StoreFaderCalibrationDelegate _storeFaderCalibrationDelegate;

		#endregion

		#region Constructors, Destructor and Cleanup

		public TileFaderCalibrator(PriroraDevice priroraDevice, bool touchCalibrationRequired, StoreFaderCalibrationDelegate storeFaderCalibrationDelegate)
		{
			_tile = priroraDevice;
			_faderControllers = new List<FaderController>();
			_touchCalibrationRequired = touchCalibrationRequired;
			_storeFaderCalibrationDelegate = storeFaderCalibrationDelegate;
		}

		public TileFaderCalibrator(PriroraDevice priroraDevice, IReadOnlyList<FaderController> faderControllers, bool touchCalibrationRequired, 
								StoreFaderCalibrationDelegate storeFaderCalibrationDelegate) : 
			this(priroraDevice, touchCalibrationRequired, storeFaderCalibrationDelegate)
		{
			// Appends to the empty list that the chained constructor created.
			AddFaderControllers(faderControllers);
		}

		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (canDisposeManagedResources)
			{
				_portStatus.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Properties

		public bool InFaderCalibrationMode { get { return _inFaderCalibrationMode; } private set { _inFaderCalibrationMode = value; } }

		#endregion

		#region Public Methods

		public void SetFaderControllers(IReadOnlyList<FaderController> faderControllers)
		{
			if (_calibrationStarted)
			{
				S_Trace.TraceEvent(TraceEventType.Error, "SetFaderControllers called after calibration has been invoked. Ignoring request.");
				return;
			}
			// Copies the controllers into a new list, replacing any added earlier.
			_faderControllers = faderControllers.ToList();
		}

		public void AddFaderControllers(IReadOnlyList<FaderController> faderControllers)
		{
			if (_calibrationStarted)
			{
				S_Trace.TraceEvent(TraceEventType.Error, "AddFaderControllers called after calibration has been invoked. Ignoring request.");
				return;
			}
			_faderControllers.AddRange(faderControllers);
		}

		public void CalibrateFaders(bool longInitialPause = false)
		{
			_calibrationStarted = true;
			S_Trace.TraceEvent(TraceEventType.Verbose, @"Requesting fader calibration of {0} faders for 0x{1:X4}", _faderControllers.Count, _tile.TileId);
			// With no controllers nothing is started, but the flag above still freezes the list.
			if (_faderControllers.Count > 0)
			{
				try
				{
					// Only one calibration thread is allowed for this tile.	
					if (_faderControllers.Exists(x => x.InCalibrationMode))
					{
						// A call while any controller is still calibrating is logged and dropped
						// instead of starting a second thread.
						S_Trace.TraceEvent(TraceEventType.Error, 0, @"Still running last calibration.");
						return;
					}

					var newThread = new Thread(CalibrateThread)
					{
						IsBackground = true,
						Name = @"Tile Fader Calibrate Thread"
					};
					ThreadManager.Add(newThread);
					// The flag travels boxed in the thread's object parameter and is unboxed in
					// CalibrateThread.
					newThread.Start(longInitialPause);
				}
				catch (Exception ex)
				{
					S_Trace.TraceEvent(TraceEventType.Error, 0, @"CalibrateFaders error: {0}", ex.Message);
					// Exceptions are rethrown only when unhandled exceptions are set to end the
					// process; otherwise they are only logged.
					if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					{
						throw;
					}
				}
			}
		}

		#endregion

		#region Private Methods

		private void CalibrateThread(object longInitialPause)
		{
			// get rid of dummy argument
			ThreadManager.Add();
			try
			{
				bool longInitialPauseVal = (bool)longInitialPause;

				S_Trace.TraceEvent(TraceEventType.Information, 0, @"Starting fader calibration for tile: 0x{0:X4}", _tile.TileId);
				InFaderCalibrationMode = true;
				foreach (var faderController in _faderControllers)
				{
					faderController.StartCalibration();
				}

				//wait for long enough that the user will see some fader movement before starting to check for movement
				Thread.Sleep(longInitialPauseVal ? 3000 : 750);
				for (var step = 0; step < FaderController.NumCalibrationSteps; ++step)
				{
					// Becomes false as soon as one controller is not cancelled. For example, with
					// three faders of which two are cancelled, the third still moves and the step
					// goes on. Only when all are cancelled does the loop stop.
					bool continueCalibration = true;
					foreach (var faderController in _faderControllers)
					{
						if (!faderController.CalibrationCancelled)
						{
							faderController.SetPositionFromCalibrationStep(step);
							continueCalibration = false;
						}
					}
					if (continueCalibration)
					{
						S_Trace.TraceEvent(TraceEventType.Warning, @"Fader calibration for tile: 0x{0:X4} cancelled for all faders", _tile.TileId);
						break;
					}
					Thread.Sleep(750);  // give it time to move there and have ADC readings
					foreach (var faderController in _faderControllers)
					{
						faderController.AddCalibrationReading(step);
					}
				}

				// Touch calibration is skipped when it is not required or when the tile
				// disconnected during the position steps.
				if (_touchCalibrationRequired && _tile.IsConnected)
				{
					S_Trace.TraceEvent(TraceEventType.Information, 0, @"Starting fader touch calibration for tile: 0x{0:X4}", _tile.TileId);

					_portStatus.Reset();

					// Set before the request, so a disconnect arriving right after it still
					// releases the wait.
					_waitingForTouchCalibration = true;

					// request the calibration
					RequestTouchCalibration();

					const int touchCalibrationTimeout = 14000;
					// Waits up to 14 seconds. A timeout only logs a warning, and both outcomes go
					// on to EndCalibration.
					bool result = _portStatus.WaitOne(touchCalibrationTimeout);
					if (result)
					{
						S_Trace.TraceEvent(TraceEventType.Information, 0, @"Finished waiting for fader touch calibration to complete for tile: 0x{0:X4}", _tile.TileId);
					}
					else
					{
						S_Trace.TraceEvent(TraceEventType.Warning, 0, @"Timed out waiting for fader touch calibration to complete for tile: 0x{0:X4}", _tile.TileId);
					}
					_waitingForTouchCalibration = false;
				}

				foreach (var faderController in _faderControllers)
				{
					// Runs for every controller, cancelled ones included, unless an exception was
					// thrown earlier.
					faderController.EndCalibration();
				}

				if (_tile.IsConnected)
				{
					// Results are stored only if the tile is still connected; a null delegate
					// skips storing.
					_storeFaderCalibrationDelegate?.Invoke(_tile.Serial, _faderControllers);
				}
			}
			catch (Exception ex)
			{
				S_Trace.TraceEvent(TraceEventType.Error, 0, @"CalibrateThread error: {0}", ex.Message);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
			finally
			{
				// Cleared in finally so the mode flag drops even when the thread fails.
				InFaderCalibrationMode = false;
			}
		}

		private void RequestTouchCalibration()
		{
			// Builds an empty-body message with id 0x54 that requests touch calibration.
			var smsg = TxMessage.Allocate(0x54);
			smsg.End();
			_tile.QueueForSend(@"StartFaderTouchCalibration", smsg);
		}

		void ICalibratesFaders.TouchCalibrationComplete()
		{
			// Signal that the tile has finished touch calibration
			_portStatus.Set();
		}

		public void HandleTileDisconnect()
		{
			// Without a pending wait this does nothing. Otherwise it releases the thread at once
			// instead of leaving it to the full timeout.
			if (_waitingForTouchCalibration)
			{
				S_Trace.TraceEvent(TraceEventType.Warning, @"Tile Disconnect cancelling wait for fader touch calibration for tile 0x{0:X4}", _tile.TileId);
				_portStatus.Set();
			}
		}

		#endregion
	}
}
