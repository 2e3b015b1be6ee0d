using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// A helper class that may be used by a tile types to create assigner controls that
    /// may respond to single press, press and hold, and/or double tap inputs
    /// 
    /// Note that enabling the Press and Hold option will required a delay before the single press
    /// may be evaluated by a pushbutton.
    /// </summary>
    public class PressModesAssignerControlCreator : IHandlesTileInput, IHandlesTileDisconnect, IDisposable
    {
        private const int DoubleTapDelay = 500; //time in milliseconds to wait for a further tap after the first one
        private const int TripleTapDelay = 550; //time in milliseconds to wait for a third tap
        private const DelayTime DefaultPressHoldTime = DelayTime.MediumDelay; //default delay distinguishing single press and press and hold

        //Callback object for when a timer is finished.
        private class CallbackTimer : IDisposable
        {
            private readonly int delay; //time in milliseconds before this callback object's timer raises its callback
            private Timer timer; //the timer raising the callback
            private bool isRunning; //false if the timer has completed or was stopped

            public CallbackTimer(int delay)
            {
                this.delay = delay;
                IsRunning = false;
            }

            public void Start(TimerCallback callback)
            {
                timer?.Dispose();
                // The period of -1 makes the timer fire once, after delay milliseconds. Disposing
                // the earlier timer first means a restart begins a new countdown, and a superseded
                // timer does not fire again later.
                timer = new Timer(callback, null, delay, -1);
                IsRunning = true;
            }

            public void Stop()
            {
                // Stop disposes the timer rather than pausing it, so the next Start always builds
                // a new one. Callbacks call Stop on their own timer once they finish.
                timer?.Dispose();
                IsRunning = false;
            }

            public bool IsRunning
            {
                get { return isRunning; }
                private set { isRunning = value; }
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                    timer?.Dispose();
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        //Assignable output for one press mode; reports its prepare and display states back to its creator
        private class PressModeControl : AssignerControl
        {
            private readonly PressModesAssignerControlCreator owner; //object that this control will report its activity to
            private PrepareEventArgs prepareArgs; //Arguments regarding what this control should prepare
            private ValueEventArgs displayArgs; //Arguments regarding what value this control should display
            private bool isActive; //Whether this control has sent a press that has not been released

            public PressModeControl(string name, AssignerRegularity regularity, int regular, int index, PressModesAssignerControlCreator owner) :
                base(name, regularity, regular, index)
            {
                this.owner = owner;
            }

            public bool IsInputValid
            {
                get { return prepareArgs != null && prepareArgs.InputValid == InputValidity.Valid; }
            }

            public bool IsOutputValid
            {
                get { return prepareArgs != null && prepareArgs.OutputValid == OutputValidity.Valid; }
            }

            public override void Prepare(PrepareEventArgs e)
            {
                prepareArgs = e;
                // A new prepare drops the old display value, so Refresh never forwards a value
                // that belongs to an earlier preparation.
                displayArgs = null;
                owner.OnControlPrepared(this, e);
            }

            public override void Display(ValueEventArgs e)
            {
                displayArgs = e;
                owner.OnControlDisplayed(this, e);
            }

            public void Refresh()
            {
                owner.OnControlPrepared(this, prepareArgs);
                owner.OnControlDisplayed(this, displayArgs);
            }

            public override void Send(ValueEventArgs e)
            {
                var switchValueEventArgs = e as SwitchValueEventArgs;
                if (switchValueEventArgs != null)
                {
                    // Short and LongPress mark the control active, and any other switch value such
                    // as Release clears it. This flag decides whether a disconnect must send a
                    // release.
                    isActive = switchValueEventArgs.SwitchValue == SwitchEventType.LongPress ||
                                                     switchValueEventArgs.SwitchValue == SwitchEventType.Short;
                }

                base.Send(e);
            }

            protected override void ProcessDisconnection()
            {
                // A release goes out on disconnect only when this control's last press was not yet
                // released, so downstream never sees a release without a press.
                if (isActive)
                    Send(owner.releaseSwitch);
            }
        }

        /// <summary>
        /// Enumeration describing the possible delay times related to 
        /// making a distinction between a single press and a long press.
        /// ShortDelay: 600 millisecond
        /// MediumDelay: 900 millisecond
        /// LongDelay: 1200 millsecond
        /// </summary>
        public enum DelayTime
        {
            /// <summary> Delay time of 600 milliseconds. </summary>
            ShortDelay = 600,
            /// <summary> Delay time of 900 milliseconds. </summary>
            MediumDelay = 900,
            /// <summary> Delay time of 1200 milliseconds. </summary>
            LongDelay = 1200,
            // The broadcast tiles (193): short and short-time as the short delay, medium-short and medium-short-time as
            // the medium one, delayed as the long one.
            Short = ShortDelay,
            ShortTime = ShortDelay,
            MediumShort = MediumDelay,
            MediumShortTime = MediumDelay,
            Delayed = LongDelay,
        };

        /// <summary>
        /// Enumeration describing the modes of operation for the pushbutton.
        /// If PressHold, then the assigner control will respond to a long push action with a LongPress message
        /// DoubleTap: The assigner control will respond to two single presses within a bounded period with a DoubleTap message
        /// TripleTap: The assigner control will respond to three single presses within a bounded period with a TripleTap message
        /// DoubleTapHold: The assigner control will respond to two single presses within a bounded period, and the second being held, 
        ///     with a DoubleTapHold message
        /// Multiple selections are allowed, especially when using a display assigner
        /// where options are given a user through a touchpanel
        /// </summary>
        [Flags]
        public enum Modes
        {
            /// <summary> This assigner control responds updates it outputs upon a single push action. </summary>
            SinglePress = 0,
            /// <summary> This assigner control responds updates it outputs upon a press and hold action. </summary>
            PressHold = 1,
            /// <summary> This assigner control responds updates it outputs upon a double tap action. </summary>
            DoubleTap = 2,
            /// <summary> This assigner control responds updates it outputs upon a triple tap action. </summary>
            TripleTap = 4,
            /// <summary> This assigner control responds updates it outputs upon a double tap action where the second tap is held. </summary>
            DoubleTapHold = 8,
            // The broadcast tiles (193) name the modes by the switch they make: a plain press (normal, momentary,
            // toggle, latching, none) or one that also reports a press and hold (hold, continuous with latch, show
            // press and hold if required).
            Normal = SinglePress,
            None = SinglePress,
            Momentary = SinglePress,
            Toggle = SinglePress,
            Latching = SinglePress,
            Hold = PressHold,
            ContinuousWithLatch = PressHold,
            stShowPressAndHoldIfRequired = PressHold,
        }

        /// <summary>
        /// The press and hold delay a creator takes when it is given none (the control tile, 193, names it).
        /// </summary>
        public const DelayTime DefaultDelayTime = DelayTime.MediumDelay;

        /// <summary>
        /// A creator for a switch without an LED of its own (the broadcast tiles, 193).
        /// </summary>
        public PressModesAssignerControlCreator(PriroraDevice tile, string name, AssignerRegularity regularity, int regular, int index,
                                       IReportsTileInput pushSwitch)
            : this(tile, name, regularity, regular, index, pushSwitch, null)
        {
        }

        /// <summary>
        /// Construct a new PressModesAssignerControlCreator
        /// </summary>
        /// <param name="tile">The tile_infrastructure this assigner control should be controlling</param>
        /// <param name="name">The name of the assigner control.</param>
        /// <param name="regularity">Whether to this a tile_infrastructure output or repeater.</param>
        /// <param name="regular">For tile_infrastructure inputs, the instance of outputs.  Otherwise num_io_repeaters</param>
        /// <param name="index">For tile_infrastructure inputs, the instance of outputs.  Otherwise number_of_repeaters</param>
        /// <param name="pushSwitch">The input this assigner control will be linked to</param>
        /// <param name="tileLed">If non-null, an LED control to be controlled by this object.</param>
        /// <param name="ctrlModes">Combination of Modes values to indicate if Assigner should respond to double taps or held presses</param>
        /// <param name="flags">Behavior to filter the displayed output state through.</param>
        /// <param name="pressHoldTime">The delay used to determine the duration of a distinction between single press and press and hold</param>
        /// <param name="externalDisplayControl">An arbitrary value display that may be controlled by this control.</param>
        public PressModesAssignerControlCreator(PriroraDevice tile, string name, AssignerRegularity regularity, int regular, int index,
                                       IReportsTileInput pushSwitch, TileLed tileLed,
                                       Modes ctrlModes = Modes.SinglePress,
                                       LedAssignerOutputHandler.Flags flags = LedAssignerOutputHandler.Flags.None,
                                       DelayTime pressHoldTime = DelayTime.MediumDelay,
                                       IDisplayer externalDisplayControl = null)
        {
            pushSwitch.SetTileInputHandler(this);

            if (tileLed != null)
                inputResponseHandlers.Add(new LedAssignerOutputHandler(tileLed, flags));

            if (externalDisplayControl != null)
                inputResponseHandlers.Add(externalDisplayControl);

            singlePress = new TileSwitchValueEventArgs(SwitchEventType.Short, tile.TileId);
            pressAndHold = new TileSwitchValueEventArgs(SwitchEventType.LongPress, tile.TileId);
            releaseSwitch = new TileSwitchValueEventArgs(SwitchEventType.Release, tile.TileId);

            singlePressControl = new PressModeControl(name, regularity, regular, index, this);
            allAssignerControls.Add(singlePressControl);

            tile.AddControl(singlePressControl);

            // The default output drives the displays until another output is activated.
            displayedOutput = singlePressControl;

            ctrlMode = ctrlModes;
            // The enum value is the time in milliseconds. For example, MediumDelay gives 900.
            pressAndHoldData = new CallbackTimer((int) pressHoldTime);
            if (ctrlMode.HasFlag(Modes.PressHold))
            {
                pressAndHoldControl = new PressModeControl(name + ".PH", regularity, regular, index, this);
                allAssignerControls.Add(pressAndHoldControl);
                tile.AddControl(pressAndHoldControl);
            }

            if (ctrlMode.HasFlag(Modes.DoubleTap))
            {
                doubleTapControl = new PressModeControl(name + ".DT", regularity, regular, index, this);
                allAssignerControls.Add(doubleTapControl);

                tile.AddControl(doubleTapControl);
            }

            if (ctrlMode.HasFlag(Modes.TripleTap))
            {
                tripleTapControl = new PressModeControl(name + ".TT", regularity, regular, index, this);
                allAssignerControls.Add(tripleTapControl);

                tile.AddControl(tripleTapControl);
            }

            if (ctrlMode.HasFlag(Modes.DoubleTapHold))
            {
                doubleTapPressAndHoldControl = new PressModeControl(name + ".DTH", regularity, regular, index, this);
                allAssignerControls.Add(doubleTapPressAndHoldControl);

                tile.AddControl(doubleTapPressAndHoldControl);
            }
        }

        private static readonly SeverityTraceSource tracer = new SeverityTraceSource("PressModesAssignerControlCreator"); //Property in controlling trace messages
        private readonly List<PressModeControl> allAssignerControls = new List<PressModeControl>(); //keeps track of created assigner controls
        private readonly CallbackTimer pressAndHoldData; //Callback object used to determine if long press should be triggered
        private readonly CallbackTimer doubleTapData = new CallbackTimer(DoubleTapDelay); //Callback object used to determine if double tap should be triggered
        private readonly CallbackTimer tripleTapData = new CallbackTimer(TripleTapDelay); //Callback object used to determine if tripletap should be triggered
        private readonly object syncObject = new object(); //synch object
        private readonly List<IDisplayer> inputResponseHandlers = new List<IDisplayer>(); //Object extending what may be expected as the output for this object

        //Raised when a tile_infrastructure input is first received
        private readonly TileSwitchValueEventArgs singlePress;

        //Raised when a tile_infrastructure input has been fully received
        private readonly TileSwitchValueEventArgs releaseSwitch;

        //Raised after a delay of holding a tile_infrastructure input
        private readonly TileSwitchValueEventArgs pressAndHold;
        private readonly PressModeControl singlePressControl; //the default output control in this class
        private bool receivedValidInput; //Whether we've received a value communication from a TileInput
        private readonly Modes ctrlMode; //description of what should be done upon various input type
        private int numTapsReceived; //number of taps recently received that this control should expect further action upon
        private int numTapsProcessesed; //number of taps that this control has performed taps upon
        private bool inputReleased; //output the release state when none of the outputs are updated
        private PressModeControl assignmentOutput; //The output that is currently enabled and should then echo the release input upon release
        private PressModeControl displayedOutput; //The output whose prepare and display states are passed on to the displays
        private PressModeControl pressAndHoldControl; //The output control that will only be enabled upon a press and hold
        private PressModeControl doubleTapControl; //The output control that will only be enabled upon a double tap
        private PressModeControl tripleTapControl; //The output control that will only be enabled upon a triple tap
        private PressModeControl doubleTapPressAndHoldControl; //The output control that will only be enabled upon a a double tap with the second tap being held
        private IHandlesTileSwitchState pushbuttonState; //an object that would like to know about a tile_infrastructure input's switch state (e.g. a pushbutton state)

        #region ControlledFeatures Members

        /// <summary>
        /// Sets an object to handle the tile_infrastructure input's switch state (e.g. a pushbutton state)
        /// </summary>
        /// <param name="extraInputHandler">Object to handle to pushbutton state</param>
        public void SetExtraParallelInputHandler(IHandlesTileSwitchState extraInputHandler)
        {
            pushbuttonState = extraInputHandler;
        }

        private bool IsValidOutputStatusWhenInputReceived()
        {
            // Only the alternate outputs are checked. With no alternates the list is empty and All
            // returns true, so the press is handled immediately.
            return allAssignerControls.Where(IsAlternateControl).All(control => !control.IsInputValid && !control.IsOutputValid);
        }

        /// <summary>
        /// Processes a disconnect of the tile_infrastructure input.
        /// </summary>
        public void HandleTileDisconnect()
        {
            // A disconnect sends a release only when a press was seen without its release. The
            // release is then handled like a real one.
            if (!receivedValidInput) return;

            tracer.TraceEvent(TraceEventType.Error, 0, "HandleTileDisconnect: Passing in release on disconnect.");

            ((IHandlesTileInput)this).HandleEvent(0);
        }

        /// <summary>
        /// Process an event input into a tile_infrastructure input.
        /// </summary>
        /// <param name="pressType">Pressed if nonzero, otherwise, released.</param>
        void IHandlesTileInput.HandleEvent(int pressType)
        {
            if (pushbuttonState != null)
                pushbuttonState.HandleSwitchState(pressType);

            if (pressType > 0) //pressed
            {
                receivedValidInput = true;

                if (numTapsReceived == 0)
                {
                    // Only the first press of a tap sequence sends the Short value, to every
                    // output. Later taps in the same sequence send nothing here.
                    allAssignerControls.ForEach(SendFirstPress);
                }

                if (ctrlMode == Modes.SinglePress)
                {
                    // Not handling double-tap or pressAndHold: Just update the response upon a single press
                    ActivateOutput(singlePressControl);
                    return;
                }

                // If no alternate output is prepared for input or output, there is nothing to tell
                // apart, so the single press answers at once. inputReleased makes the matching
                // release end it directly.
                if (IsValidOutputStatusWhenInputReceived())
                {
                    // If none of the other outputs is prepared, respond at once with the single press
                    ResetTaps();
                    ActivateOutput(singlePressControl);
                    inputReleased = true;
                    return;
                }

                // Increase the number of consecutive presses if we haven't encountered the controls to respond
                numTapsReceived += 1;

                switch (numTapsReceived)
                {
                    case 1:
                        // Setup a callback object in case the press was interrupted with a release
                        if (ctrlMode.HasFlag(Modes.PressHold))
                            pressAndHoldData.Start(PressHoldTimerCallback);

                        // Setup a callback response in case the press is followed by additional presses
                        if (ctrlMode.HasFlag(Modes.DoubleTap) || ctrlMode.HasFlag(Modes.DoubleTapHold))
                            doubleTapData.Start(DoubleTapTimerCallback);

                        // Setup a callback response in case the press is followed by additional presses
                        if (ctrlMode.HasFlag(Modes.TripleTap))
                            tripleTapData.Start(TripleTapTimerCallback);
                        break;

                    case 2:
                        // Normal double press causes us to update upon the second single press
                        if (ctrlMode == Modes.DoubleTap || ctrlMode == (Modes.PressHold | Modes.DoubleTap))
                        {
                            ActivateOutput(doubleTapControl);
                            StopTimers(); // disable callback
                        }

                        // If the user elects to support pressAndHold-tap, setup a callback response instead of immediately responding
                        else if (ctrlMode.HasFlag(Modes.DoubleTapHold))
                            pressAndHoldData.Start(DoublePressHoldTimerCallback);
                        break;

                    case 3:
                        // If the user elects to support triple-tap, respond upon the third press
                        if (ctrlMode.HasFlag(Modes.TripleTap))
                        {
                            ActivateOutput(tripleTapControl);
                        }
                        break;

                    default:
                        // A fourth press or more ends the sequence. All counts and timers are
                        // cleared without activating anything.
                        ResetTaps();
                        break;
                }
            }
            else // released
            {
                receivedValidInput = false;

                //If this is a single press assigner control, then outputs should update upon release
                if (ctrlMode == Modes.SinglePress)
                {
                    ReleaseOutput();
                    return;
                }

                // If any single output enabled, then its response is echoed upon its release
                if (inputReleased)
                {
                    ReleaseOutput();
                    inputReleased = false;
                    return;
                }

                // Update how many button presses we have processed.  
                numTapsProcessesed = Math.Min(numTapsReceived, numTapsProcessesed + 1);

                // Case 1 is the first release and case 2 the second. Any other count, including 0
                // after a reset, clears the state in the default case, releasing any active output.
                switch (numTapsProcessesed)
                // If this control responds to presses, held presses, and double-taps,
                // then respond depending upon how many presses are received and processed.
                {
                    // A press released before the press and hold delay ends is a single press
                    case 1:
                        // Only applies when PressHold is the only mode. If the hold timer is still
                        // running, the press was shorter than the hold time and counts as a single
                        // press. If it already fired, the press and hold output was activated
                        // there.
                        if (ctrlMode == Modes.PressHold && pressAndHoldData.IsRunning)
                        {
                            ActivateOutput(singlePressControl);
                            StopTimers();
                        }
                        break;
                    case 2:
                        lock (syncObject)
                        {
                            // Second press released before anything was enabled indicates a double press
                            if (ctrlMode.HasFlag(Modes.DoubleTapHold) && assignmentOutput == null && !ctrlMode.HasFlag(Modes.TripleTap))
                            {
                                if (ctrlMode.HasFlag(Modes.DoubleTap))
                                {
                                    ActivateOutput(doubleTapControl);
                                    // Stop the timers so a timer still running for the first press
                                    // cannot activate another output afterwards.
                                    StopTimers(); // now avoid timer completing first press
                                }
                                else
                                {
                                    // Give the single press response for both presses
                                    ActivateOutput(singlePressControl);
                                    // The release is sent without resetting the tap counts, and
                                    // the single press output is then activated again. Two taps
                                    // with no double tap output give two single press responses,
                                    // and the second one is released by the later ReleaseOutput.
                                    ReleaseOutput(false);
                                    ActivateOutput(singlePressControl);
                                    StopTimers();
                                }
                            }
                        }

                        break;
                    default:
                        ReleaseOutput(false);
                        ResetTaps();
                        // Return here, not break, so the ReleaseOutput at the end of the release
                        // branch is skipped.
                        return;
                }
                ReleaseOutput();
            }
        }

        private bool ShouldForwardToDisplays(PressModeControl control)
        {
            // The output currently shown is always passed on
            if (control == displayedOutput)
                return true;

            // The press and hold output stands in for the default output
            // while the default output is neither prepared for input nor output

            if (control == pressAndHoldControl && displayedOutput == singlePressControl && (!displayedOutput.IsOutputValid && !displayedOutput.IsInputValid))
                return true;

            return false;
        }

        private void OnControlPrepared(PressModeControl control, PrepareEventArgs args)
        {
            if (ShouldForwardToDisplays(control))
            {
                foreach (var displayer in inputResponseHandlers)
                {
                    displayer.RequestPrepare(args);
                }
            }

            // When the default output is unprepared, let the press and hold output update the displays
            if (pressAndHoldControl != null && control == singlePressControl && (!control.IsOutputValid && !control.IsInputValid))
                pressAndHoldControl.Refresh();
        }

        private void OnControlDisplayed(PressModeControl control, ValueEventArgs args)
        {
            if (ShouldForwardToDisplays(control))
            {
                // Display values are forwarded only from an output prepared for output.
                if (control.IsOutputValid)
                {
                    foreach (var displayer in inputResponseHandlers)
                    {
                        displayer.RequestDisplayValue(args);
                    }
                }
            }
        }
        #endregion

        #region Timer Callbacks

        private void PressHoldTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("PressHoldTimerCallback");
                lock (syncObject)
                {
                    // If nothing has been enabled yet
                    if (assignmentOutput == null)
                    {
                        // If first press is the only press so far, then respond with the pressAndHoldControl 
                        if (numTapsReceived == 1 && numTapsProcessesed == 0 && ctrlMode.HasFlag(Modes.PressHold))
                            ActivateOutput(pressAndHoldControl);
                        else
                            ActivateOutput(singlePressControl);

                        // Don't update the release if there are press actions with unprocessed releases
                        //   - e.g. pressing and holding options on a display should respond to
                        //          the first touch with the release on the last touch
                        if (numTapsReceived == numTapsProcessesed)
                            ReleaseOutput();
                    }
                }

                // The timer is stopped outside the lock, whether or not anything was activated.
                pressAndHoldData.Stop();
            }
            catch (Exception ex)
            {
                tracer.TraceEvent(TraceEventType.Error, 0, "PressHoldTimerCallback: Failed with {0}", ex);
                // The error is traced, and it is rethrown only when the process is set to end on
                // unhandled exceptions.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void DoublePressHoldTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DoublePressHoldTimerCallback");
                switch (numTapsReceived)
                {
                    // First handled when processing presses
                    case 1:
                        ActivateOutput(singlePressControl);
                        break;

                    // Second handled when processing releases
                    case 2:
                        // If the second press is still held, respond with the double tap held output
                        if (numTapsProcessesed == 1 && ctrlMode.HasFlag(Modes.DoubleTapHold))
                        {
                            ActivateOutput(doubleTapPressAndHoldControl);
                        }

                        // Otherwise, respond with the double tap output if the user elected to support it
                        else if (ctrlMode.HasFlag(Modes.DoubleTap))
                        {
                            ActivateOutput(doubleTapControl);
                        }

                        // Otherwise, this is a held second press on a doubletap that doesn't support holds
                        // Get the release and single held state out
                        else
                        {
                            // Same press, release, press pattern as on the release path: the
                            // second held tap counts as another single press and stays active
                            // until its release.
                            ActivateOutput(singlePressControl);
                            ReleaseOutput(false);
                            ActivateOutput(singlePressControl);
                        }
                        break;
                }

                // We've processed and responded to all presses
                if (numTapsReceived == numTapsProcessesed)
                    ReleaseOutput();
                else
                    pressAndHoldData.Stop();
            }
            catch (Exception ex)
            {
                tracer.TraceEvent(TraceEventType.Error, 0, "DoublePressHoldTimerCallback: Failed with {0}", ex);

                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void DoubleTapTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DoubleTapTimerCallback");

                // Triple tap callback will respond to the second if TT is enabled
                if (!ctrlMode.HasFlag(Modes.TripleTap))
                {
                    // No second tap arrived: respond with the single press output once the first tap may be processed
                    if (numTapsReceived == 1 && (!ctrlMode.HasFlag(Modes.PressHold) || numTapsProcessesed == 1))
                    {
                        ActivateOutput(singlePressControl);

                        // Don't generate release until processed first tap
                        if (numTapsProcessesed == 1)
                            ReleaseOutput();
                    }
                }
                doubleTapData.Stop(); // dispose timer
            }
            catch (Exception ex)
            {
                tracer.TraceEvent(TraceEventType.Error, 0, "DoubleTapTimerCallback: Failed with {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void TripleTapTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("TripleTapTimerCallback");
                switch (numTapsReceived)
                {
                    // First handled when processing presses
                    case 1:
                        // Answer with a single press unless a hold is still being timed on a press
                        // that is still down.
                        if (!ctrlMode.HasFlag(Modes.PressHold) || !pressAndHoldData.IsRunning || numTapsProcessesed == 1)
                            ActivateOutput(singlePressControl);
                        break;
                    case 2:
                        //  Second handled when processing releases 
                        //  Respond with the double tap release if the user elected to support this
                        //  Don't responded if we're still waiting to see if this is a press and hold
                        if (!ctrlMode.HasFlag(Modes.DoubleTapHold) || numTapsProcessesed == numTapsReceived)
                        {
                            if (ctrlMode.HasFlag(Modes.DoubleTap))
                                ActivateOutput(doubleTapControl);
                            else if (ctrlMode.HasFlag(Modes.PressHold))
                                pressAndHoldData.Stop();

                        }
                        // Without double tap support, two taps give two single press responses
                        if (!ctrlMode.HasFlag(Modes.DoubleTap))
                        {
                            // If this is a double tap held state, respond only if we received everything
                            if (!ctrlMode.HasFlag(Modes.DoubleTapHold) || numTapsProcessesed >= numTapsReceived)
                            {
                                // Two taps without a double tap output are reported as two single
                                // presses. With DoubleTapHold this waits until both releases have
                                // arrived.
                                ActivateOutput(singlePressControl);
                                ReleaseOutput(false);
                                ActivateOutput(singlePressControl);
                            }
                        }
                        break;
                }

                // We've processed and responded to all presses
                if (numTapsReceived == numTapsProcessesed)
                    ReleaseOutput();

                tripleTapData.Stop();
            }
            catch (Exception ex)
            {
                tracer.TraceEvent(TraceEventType.Error, 0, "TripleTapTimerCallback: Failed with {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

        }
        #endregion

        #region Output Helpers

        private void SendFirstPress(PressModeControl control)
        {
            lock (syncObject)
            {
                control.Send(singlePress);
            }
        }

        private void ActivateOutput(PressModeControl control)
        {
            lock (syncObject)
            {
                assignmentOutput = control;
                displayedOutput = assignmentOutput;
                assignmentOutput.Refresh();
                // Every output is activated with the LongPress value, not Short. The Short value
                // is only sent to all controls at the start of a tap sequence (see
                // SendFirstPress).
                assignmentOutput.Send(pressAndHold);
            }
        }

        private void ReleaseOutput(bool resetTaps = true)
        {
            lock (syncObject)
            {
                // Nothing was activated, so there is nothing to release. The tap counts stay as
                // they are.
                if (assignmentOutput == null)
                    return;

                // Send the release to the enabled output
                assignmentOutput.Send(releaseSwitch);

                // Return the displays to the default output
                if (assignmentOutput != singlePressControl)
                {
                    displayedOutput = singlePressControl;
                    singlePressControl.Refresh();
                }

                if (resetTaps)
                    ResetTaps();
            }
        }

        /// <summary>
        /// Reset number presses recieved and processed and assignments
        /// </summary>
        private void ResetTaps()
        {
            // Clear number recieved and processed
            numTapsReceived = 0;
            numTapsProcessesed = 0;
            // Clear child control enabled for output
            lock (syncObject)
                assignmentOutput = null;

            StopTimers();
        }

        //Cancels all callback timers regarding what output should be provided upon various possible types of push actions
        private void StopTimers()
        {
            pressAndHoldData.Stop();
            doubleTapData.Stop();
            tripleTapData.Stop();
        }

        //Disposes of the callback timers
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                pressAndHoldData.Dispose();
                doubleTapData.Dispose();
                tripleTapData.Dispose();
            }
        }

        /// <summary>
        /// Disposes of the callback timers
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns whether the control is one of the outputs other than the default single press output.
        /// </summary>
        private bool IsAlternateControl(PressModeControl control)
        {
            return (control != singlePressControl);
        }
        #endregion
    }
}
