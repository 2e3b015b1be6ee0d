using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This control is used to drive motorised faders.
    /// The fader follows the assigned value, and fader movements are sent back as values.
    /// </summary>
    public class FaderPositionAssignerControl : AssignerControl,IDisposable
    {
        private const int TouchActionStopHoldingDurationMs = 500;
        private static readonly SeverityTraceSource _sst = new SeverityTraceSource("FaderPositionAssignerControl");

        private readonly FaderController _faderController;
        private readonly List<LedAssignerOutputHandler> _ledHandlers = new List<LedAssignerOutputHandler>();
        private readonly List<IDisplayer> _displayers;
        private readonly ValueDisplayStringGenerator _valueStringGenerator;

        /// <summary>
        /// Null when the assignment is not a real value; the fader then parks at minimum and
        /// reports _handlingBased.
        /// </summary>
        private ILaw _law; //to convert from level in dB to fader position (nearly always dB!)
        private bool _faderFunctionIsReversed;
        private bool _inIncept; //we are in a touch condition
        private int _preReleaseDelayMs; //delay time requested in ms
        /// <summary>
        /// Delays above this are clamped, e.g. a request of 5000ms becomes 2000ms.
        /// </summary>
        private const int PostReleaseDelayMsMax = 2000; //largest accepted release delay

        private static readonly LedValueEventArgs
            s_displayTokenOn = LedValueEventArgs.On; //to cache value - performance

        private double _handlingBased;
        private PrepareEventArgs _lastPrepareArgs;
        private RealValueEventArgs _lastValueArgs;
        /// <summary>
        /// False while the fader is touched with a release delay set, so incoming values do not
        /// move the fader under the operator's hand.
        /// </summary>
        private bool _processEvents = true;
        /// <summary>
        /// Set when a panel disconnects during a touch, to block position reports until a later
        /// release settles.
        /// </summary>
        private bool _temporaryDisable;
        private readonly Timer _stopTouchActivityEnablingTimer;
        private bool _stopTouchActivityEnablingTimerEnabled;
        private readonly Timer _timer;
        private bool _processDisconnectedTimerEnabled;
        private readonly object _lastQueryLock = new object();

        /// <summary>
        /// Creates a new instance of FaderPositionAssignerControl and BITMAP (scribble) display
        /// </summary>
        /// <param name="name">The name of the control (e.g. "LEVEL")</param>
        /// <param name="regularity">The type of repeatability e.g. channel, output, global</param>
        /// <param name="regular">The number within the repeatability group (e.g. channel 1, channel 2, ...)</param>
        /// <param name="index">The index within the controls collection</param>
        /// <param name="faderController">The fader hardware to control</param>
        /// <param name="tileLeds">The list of LED elements to drive</param>
        /// <param name="bitmapDisplays">The list of bitmap displays to fill, together with their legends</param>
        /// <param name="displayers">A list of general displayers</param>
        public FaderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, FaderController faderController,
            List<TileLed>
                tileLeds = null,
            List<IDisplaysLegendOrValue> bitmapDisplays = null, IReadOnlyList<IDisplayer> displayers = null) : base(name, regularity, regular, index)
        {
            if (tileLeds != null)
            {
                foreach (TileLed led in tileLeds)
                {
                    _ledHandlers.Add(new LedAssignerOutputHandler(led, LedAssignerOutputHandler.Flags.None));
                }
            }

            _faderController = faderController;
            _faderController.SetFaderPositionAssignerControl(this);
            _displayers = displayers?.ToList();
            if (bitmapDisplays != null)
            {
                _displayers = _displayers ?? new List<IDisplayer>();
                _displayers.Add(
                    new TileBitmapValueLegendDisplayer(bitmapDisplays,
                        this)); //so that callers don't have to know that we're a TileBitmapValueLegendDisplayer
            }

            _valueStringGenerator = new ValueDisplayStringGenerator(this, false);

            _stopTouchActivityEnablingTimer = new Timer(ReenablePositionUpdates);
            _timer = new Timer(EnablePositionEventsAfterDisconnect);
        }

        /// <summary>
        /// Prepares the control for a new assignment
        /// </summary>
        /// <param name="e">Prepare parameters</param>
        public override void Prepare(PrepareEventArgs e)
        {
            // Display
            foreach (LedAssignerOutputHandler h in _ledHandlers)
            {
                h.HandlePrepare(e);
                // LEDs are lit on every prepare whatever the assignment.
                h.HandleDisplay(s_displayTokenOn);
            }

            // A value from the previous assignment must not be restored after a touch release.
            _lastValueArgs = null; //last value is no longer valid

            if (!e.Equals(_lastPrepareArgs))
            {
                // A clone is kept so later changes by the caller do not alter the stored
                // arguments.
                _lastPrepareArgs = (PrepareEventArgs) ((AssignerArgs) e).Clone();
            }

            RealPrepareEventArgs realPrepareArgs = _lastPrepareArgs as RealPrepareEventArgs;
            if (realPrepareArgs != null)
            {
                // Maps function values onto the fader travel from MinFaderPosition to
                // MaxFaderPosition.
                _law = LawBuilder.MakeMeALaw(realPrepareArgs, FaderController.MaxFaderPosition, FaderController.MinFaderPosition, 0.25, false);
                _handlingBased = realPrepareArgs.TravelMin;
                _faderFunctionIsReversed = realPrepareArgs.TopDownVerticalTravel;
            }
            else
            {
                _law = null;
                _faderFunctionIsReversed = false;
            }

            _preReleaseDelayMs = (_lastPrepareArgs as DelayedValueRealPrepareEventArgs)?.LikelyValueDelayMs ?? 0;
            if (_preReleaseDelayMs > PostReleaseDelayMsMax)
            {
                _sst.TraceEvent(TraceEventType.Error, "Prepare received invalid touch release delay request of {0}ms.", _preReleaseDelayMs);
                _preReleaseDelayMs = PostReleaseDelayMsMax;
            }

            // With output disabled or a non-real assignment, the fader is parked at the bottom.
            if (_lastPrepareArgs.OutputValid != OutputValidity.Enabled || realPrepareArgs == null)
            {
                _faderController.SetPosition(FaderController.MinFaderPosition);
            }

            if (_displayers != null)
            {
                foreach (IDisplayer d in _displayers)
                {
                    d.RequestPrepare(e);
                }
            }
        }

        /// <summary>
        /// Called when the fader hardware reports a new position
        /// </summary>
        /// <param name="faderPos">The reported fader position</param>
        public void HandlePositionEvent(int faderPos)
        {
            // Input is sent only when it is enabled, not blocked after a disconnect, and the
            // assignment is real.
            double rawReading = faderPos; //for discussion clarity
            if (_lastPrepareArgs != null &&
                _lastPrepareArgs.InputValid == InputValidity.Enabled &&
                !_temporaryDisable && _lastPrepareArgs is RealPrepareEventArgs)
            {
                this.Send(new RealValueEventArgs(FunctionFromControl(rawReading)));
            }

            // While touched with a delay pending, the motor is held at the hand's position instead
            // of a received value.
            if (!_processEvents)
            {
                _faderController.SetPosition(faderPos);
            }
        }

        /// <summary>
        /// Display value received
        /// </summary>
        /// <param name="e">Data for the display</param>
        public override void Display(ValueEventArgs e)
        {
            if (_lastPrepareArgs?.OutputValid == OutputValidity.Enabled)
            {
                lock (_lastQueryLock)
                {
                    // Non-real values are ignored, and displayers are not updated for them.
                    if (!(e is RealValueEventArgs realValueEventArgs))
                    {
                        return;
                    }

                    // Kept so the fader can be returned to this value when touch ends.
                    _lastValueArgs = realValueEventArgs; //store for if/when we're disconnected

                    if (_processEvents)
                    {
                        _faderController.SetPosition((int) FaderFromFunction(realValueEventArgs.RealValue));
                    }

                    // Display labels
                    if (_displayers != null)
                    {
                        foreach (IDisplayer d in _displayers)
                        {
                            d.RequestDisplayValue(e, _inIncept);
                        }
                    }
                }
            }
        }

        private double FunctionFromControl(double controlVal)
        {
            if (_law != null)
            {
                return _law.ControlToFunction(ReverseVoltageProcess(controlVal));
            }

            return _handlingBased;
        }

        private double ReverseVoltageProcess(double position)
        {
            if (!_faderFunctionIsReversed)
            {
                return position;
            }
            else
            {
                // Mirrors the position within the travel range, so MinFaderPosition maps to
                // MaxFaderPosition and back.
                return FaderController.MinFaderPosition + (FaderController.MaxFaderPosition - position);
            }
        }

        private double FaderFromFunction(double functionValue)
        {
            double result;
            if (_law != null)
            {
                result = ReverseVoltageProcess(_law.FunctionToControl(functionValue));
            }
            else
            {
                result = FaderController.MinFaderPosition;
            }

            return result;
        }

        /// <summary>
        /// Moves the fader to the last received value, or to minimum when output is disabled or no
        /// value has arrived.
        /// </summary>
        private void ProcessInAndValuesReceivedWhenDisconnected()
        {
            //restore the most recent value, if there is one
            RealValueEventArgs valueArgs = _lastValueArgs;
            if (_lastPrepareArgs?.OutputValid == OutputValidity.Enabled &&
                 valueArgs != null)
            {
                double scaledValue = FaderFromFunction(valueArgs.RealValue);
                _faderController.SetPosition((int) scaledValue);
            }
            else
            {
                _faderController.SetPosition(FaderController.MinFaderPosition);
            }
        }

        /// <summary>
        /// calls back from touch notification receiver - proceed to call Incept or Release
        /// </summary>
        /// <param name="touched">true if informing of a touch, false on release</param>
        public void HandleTouchEvent(bool touched)
        {
            // Recorded first so that Display and ProcessDisconnection see the current touch state.
            _inIncept = touched; //record for where disconnect comes in when we in Incept

            if (_preReleaseDelayMs == 0)
            {
                //no requested delay before release
                if (!touched)
                {
                    // With no delay, the fader returns to the stored value as soon as touch ends.
                    ProcessInAndValuesReceivedWhenDisconnected();
                }
            }
            else
            {
                if (!touched) //starting new delayed release
                {
                    _processDisconnectedTimerEnabled = true;
                    // Restoring is put off by the requested delay, a one-shot timer, so a late
                    // value from the release can arrive first.
                    _timer.Change(_preReleaseDelayMs, -1);
                }
                else
                {
                    // A new touch stops value-driven motor moves and cancels any pending delayed
                    // restore.
                    _processEvents = false;
                    if (_processDisconnectedTimerEnabled)
                    {
                        _processDisconnectedTimerEnabled = false;
                        _timer.Change(Timeout.Infinite, -1); //cancel it
                    }
                }
            }

            Send(_inIncept ? TouchValueEventArgs.TouchOn : TouchValueEventArgs.TouchOff); // Actual touch info as per controller, if disconnected, we will send Touched = false;

            // After a disconnect, position reports stay blocked until 500ms after release; a new
            // touch cancels that timer.
            if (_temporaryDisable) //attempt to prevent from leaving newly calculated value at fader position
            {
                if (touched)
                {
                    _stopTouchActivityEnablingTimerEnabled = false;
                    _stopTouchActivityEnablingTimer.Change(-1, -1);
                }
                else
                {
                    _stopTouchActivityEnablingTimerEnabled = true;
                    _stopTouchActivityEnablingTimer.Change(TouchActionStopHoldingDurationMs, -1);
                }
            }
        }

        /// <summary>
        /// A disconnect during touch sends TouchOff and blocks position reports until the next
        /// release plus hold time.
        /// </summary>
        protected override void ProcessDisconnection()
        {
            if (_inIncept)
            {
                this.Send(TouchValueEventArgs.TouchOff);
                _temporaryDisable = true;
            }
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                _stopTouchActivityEnablingTimer.Dispose();
                _timer.Dispose();
                _valueStringGenerator.Dispose();
            }
        }

        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs on a timer thread; the enabled flag ignores a timer that was cancelled after it had
        /// already fired.
        /// </summary>
        private void ReenablePositionUpdates(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("EnablePositionEventsAfterDisconnectTimerCallback");
                if (_stopTouchActivityEnablingTimerEnabled)
                {
                    _stopTouchActivityEnablingTimerEnabled = false;
                    _temporaryDisable = false;
                }
            }
            catch (Exception ex)
            {
                _sst.TraceEvent(TraceEventType.Error, 0, "EnablePositionEventsAfterDisconnectTimerCallback failed with {0}", ex);
                // The exception is rethrown only when process policy says unhandled exceptions end
                // the process.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Ends the delayed release: value-driven moves resume and the fader goes to the stored
        /// value.
        /// </summary>
        private void EnablePositionEventsAfterDisconnect(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("EnablePositionEventsAfterDisconnectTimerCallback");
                _processDisconnectedTimerEnabled = false;
                _processEvents = true;
                ProcessInAndValuesReceivedWhenDisconnected();
            }
            catch (Exception ex)
            {
                _sst.TraceEvent(TraceEventType.Error, 0, "EnablePositionEventsAfterDisconnectTimerCallback failed with {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
