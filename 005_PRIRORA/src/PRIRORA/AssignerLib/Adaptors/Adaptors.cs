/*
 * Adapts existing assigner functions so their input arrives in a changed form. PressHoldSwitch and
 * PressReleaseSwitch each pair a private control with a new function. The control is attached by
 * id to an original function. The new function receives switch input, rewrites it and sends it on
 * through that control. LED values the original function displays come back through the control
 * and are mirrored onto the new function. RealLinkedAssignerFunction forwards real input to a
 * primary function and derives values for its linked functions from how far the primary's last
 * displayed value has moved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{


    /// <summary>
    /// Wraps an original function so that a release is held back until a minimum time has passed
    /// since the press. A short press can also become a conditional open, depending on the LED
    /// state last seen. Users assign to HoldAssignerFunction; the original function is driven only
    /// through the private control.
    /// </summary>
    public class PressHoldSwitch: IDisposable
    {
        
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("PressHoldSwitch");

        private readonly HoldControl control;
        private readonly HoldFunction function;
        private readonly bool shortPressTurnsOff;
        private readonly bool shortPressTurnsOn;
        private readonly bool passLegendsThrough;
        /// <summary>
        /// Last LED value the original function displayed through the control, or null until the
        /// first one arrives; read by HoldFunction to choose a conditional open.
        /// </summary>
        private LedValueEventArgs lastLedValue;
        private static readonly string[] DefaultLegends = { "----" };

        /// <summary>
        /// Builds the FunctionId from its parts and chains to the FunctionId overload, so all three
        /// constructors end in the same setup.
        /// </summary>
        public PressHoldSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, AssignerFunctionLocation originalFunctionLocation, string holdSwitchFunctionName, bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null, int? msHoldDuration = null ) :
            this(new FunctionId( originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), originalFunctionLocation, holdSwitchFunctionName, shortPressOff, shortPressOn, holdSwitchFunctionLegends, msHoldDuration ) 
        {
        }

        /// <summary>
        /// Only reorders the arguments for the full constructor, whose location parameter sits
        /// after the legends.
        /// </summary>
        public PressHoldSwitch(FunctionId originalFunctionId, AssignerFunctionLocation originalFunctionLocation, string holdSwitchFunctionName, bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null, int? msHoldDuration = null ) :
			this(originalFunctionId,holdSwitchFunctionName,shortPressOff,shortPressOn,holdSwitchFunctionLegends, originalFunctionLocation, msHoldDuration )
		{
		}

        public PressHoldSwitch( FunctionId originalFunctionId, string holdSwitchFunctionName, bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Local, int? msHoldDuration = null)
        {
            shortPressTurnsOff = shortPressOff;
            shortPressTurnsOn = shortPressOn;
            // With no legends supplied, the function shows DefaultLegends itself, and this flag is
            // handed to PassOnPrepareData when the control is prepared.
            passLegendsThrough = null == holdSwitchFunctionLegends;

            var inputcapion = holdSwitchFunctionLegends ?? DefaultLegends;

            var controlCapsion = $"{holdSwitchFunctionName}.PressHoldSwitchControl";

            // Both nested objects take this instance as owner, so they reach each other's private
            // state through it, such as the control's Send and the function's displays.
            control = new HoldControl( controlCapsion, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            function = new HoldFunction(holdSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, inputcapion, msHoldDuration);
            
            // Attaching the control by id is what routes both directions: Send reaches the
            // original function, and its Display and Prepare calls come back to HoldControl.
            Assigner.TheAssigner.AssignById(control, originalFunctionId, originalFunctionLocation);
        }



        public bool PassLegendsThrough => passLegendsThrough;
        public AssignerFunction HoldAssignerFunction => function;

        /// <summary>
        /// Called from HoldControl.Display; caching the value before forwarding lets the next
        /// release compare against the state now shown.
        /// </summary>
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            lastLedValue = ledValueEventArgs;

            function.SendToDisplays(ledValueEventArgs);
        }

        #region private nested classes
        /// <summary>
        /// Control side of the adaptor: it receives the original function's display and prepare
        /// data and hands them to the owner and its function.
        /// </summary>
        private class HoldControl : AssignerControl
        {
            private readonly PressHoldSwitch owner;
            
            public HoldControl(string name, AssignerRegularity regularity, int regular, int index, PressHoldSwitch owner) :
                base(name, regularity, regular, index)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Only LedValueEventArgs are mirrored; any other value type is traced as an error and
            /// dropped, so lastLedValue keeps its previous value.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                var ev = e as LedValueEventArgs;
                if (null != ev)
                {
                    owner.ControlDisplayValueChanged(ev);
                }
                else
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0, @"PressHoldSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                }
            }
            
            /// <summary>
            /// Copies the original function's prepare data onto the hold function, passing legends
            /// through only when none were given to the constructor.
            /// </summary>
            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, owner.function, owner.PassLegendsThrough, true, true, true);
            }
        }

        /// <summary>
        /// Function side of the adaptor: it takes switch input, applies the hold timing and
        /// forwards the result through the owner's control.
        /// </summary>
        private class HoldFunction : AssignerFunction, IDisposable
        {
            private readonly PressHoldSwitch owner;
            /// <summary>
            /// One-shot timer, created unarmed; it is armed on a short release and fires
            /// OnHoldTimerElapsed on a timer thread.
            /// </summary>
            private readonly Timer holdTimer;
            private const int DefaultHoldDurationMs = 500;
            /// <summary>
            /// Environment.TickCount at the last press, or null before any press and after an
            /// abort; it is not cleared on release.
            /// </summary>
            private int? pressStartTicks;
            /// <summary>
            /// Surface of the release waiting on the timer, so the delayed Open is sent for the
            /// same surface.
            /// </summary>
            private short surfaceId;
            private readonly int holdDurationMs;

            public HoldFunction(string name, AssignerRegularity regularity, int regular, int index, PressHoldSwitch owner, string[] legends, int? msHoldDuration ) :
                base(name, regularity, regular, index, DisplayAs.LedSteady, null, InputValidity.DisplayAndApp,OutputValidity.DisplayAndApp, DisplayUnits.Generic, LedColourType.Automatic, addFunction:true)
            {
                this.owner = owner;
                // Falls back to 500 ms when no duration is given.
                holdDurationMs = msHoldDuration ?? DefaultHoldDurationMs;
                holdTimer = new Timer(OnHoldTimerElapsed);
                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                var ev = e as SwitchValueEventArgs;
                if (null != ev)
                {
                    Tracer.TraceEvent(TraceEventType.Verbose, default(int), "Adaptor function received input {0}", ev.SwitchValue);

                    switch (ev.SwitchValue)
                    {
                        case SwitchEventType.Closed:
                            // Cancelling first drops any delayed Open still pending from the
                            // previous press, so a quick re-press never gets a stray release after
                            // its own press.
                            holdTimer.Change(Timeout.Infinite, Timeout.Infinite);
                            pressStartTicks = Environment.TickCount;
                            SendViaControl(ev);
                            break;
                        case SwitchEventType.Open:
                            {
                                // With no recorded press the duration is 0. The int subtraction
                                // cast to uint gives the elapsed milliseconds even across a
                                // TickCount wraparound, in an unchecked context.
                                var pressDuration = (uint) (pressStartTicks.HasValue ? Environment.TickCount - pressStartTicks.Value : default(int));

                                // These two checks do not look at the press duration. Whenever
                                // shortPressTurnsOff is set and the last LED seen is not steadily
                                // off, every release becomes CondOpenWhenOn. Nothing is turned
                                // into a conditional open until an LED value has arrived.
                                if (owner.shortPressTurnsOff && (null != owner.lastLedValue) && (owner.lastLedValue.LedStatus != LedStatus.LedSteadilyOff))
                                {
                                    SendViaControl(new SwitchValueEventArgs (SwitchEventType.CondOpenWhenOn, ev.SurfaceId));
                                }
                                else if (owner.shortPressTurnsOn && (null!=owner.lastLedValue) && (owner.lastLedValue.LedStatus == LedStatus.LedSteadilyOff))
                                {
                                    // Mirror case: with shortPressTurnsOn set and the LED last
                                    // seen steadily off, the release becomes CondOpenWhenOff.
                                    SendViaControl(new SwitchValueEventArgs ( SwitchEventType.CondOpenWhenOff, ev.SurfaceId));
                                }
                                else if (pressDuration > holdDurationMs)
                                {
                                    //pressed for longer than hold time! emit value when button released
                                    SendViaControl(ev);
                                }
                                else
                                {
                                    // A release before the hold time is delayed, not dropped.
                                    // Example: hold 500 ms, released after 120 ms, so the timer is
                                    // armed for 380 ms and then sends Open for this surface.
                                    surfaceId = ev.SurfaceId;

                                    // waiting for timer callback to send value
                                    holdTimer.Change(Math.Max(holdDurationMs - pressDuration, 0), Timeout.Infinite);
                                }
                                break;
                            }
                        // Stops any pending delayed release and forgets the press, so a later Open
                        // with no new Closed counts as duration 0.
                        case SwitchEventType.AbortCycle:
                            holdTimer.Change(Timeout.Infinite, Timeout.Infinite);
                            pressStartTicks = null;
                            SendViaControl(ev);
                            break;
                        // Every other switch event passes through unchanged.
                        default:
                            //some other code
                            SendViaControl(ev);
                            break;
                    }
                }
                else
                {
                    Tracer.TraceEvent(TraceEventType.Error, default(int), @"PressHoldSwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                }
            }

            /// <summary>
            /// Timer callback that sends the release held back by Input, using the surfaceId stored
            /// then.
            /// </summary>
            private void OnHoldTimerElapsed(object state)
            {
                try
                {
                    // Names the timer thread for diagnostics; the finally block clears the name
                    // whether or not the send throws.
                    ThreadManager.AddAndSetDebugName(@"SwitchHeldTimerCallback");

                    var ev = new SwitchValueEventArgs ( SwitchEventType.Open, surfaceId );
                    SendViaControl(ev);
                }
                catch (Exception e)
                {
                    Tracer.TraceEvent(TraceEventType.Error, default(int), @"SwitchHeldTimerCallback: Failed with {0}", e);
                    // The exception is rethrown only when the process is set to terminate on
                    // unhandled exceptions; otherwise it is traced and swallowed.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            }

            /// <summary>
            /// Single exit point for everything this function forwards; the owner's control
            /// delivers it to the original function.
            /// </summary>
            private void SendViaControl(SwitchValueEventArgs args)
            {
                Tracer.TraceEvent(TraceEventType.Verbose, default(int), @"Adaptor sending {0} to underlying function via control", args.SwitchValue);

                // Depends on the owner's control being assigned already, which the PressHoldSwitch
                // constructor does right after building this function.
                owner.control.Send(args);
            }

            /// <summary>
            /// Releases the hold timer only when called with true; Dispose is the only caller
            /// shown.
            /// </summary>
            protected virtual void DisposeTimer(bool disposing)
            {
                if (disposing)
                {
                    holdTimer?.Dispose();
                }
            }

            public void Dispose()
            {
                DisposeTimer(true);
                GC.SuppressFinalize(this);
            }
        }

        #endregion
        
        #region IDisposable implementation
        /// <summary>
        /// Disposing the function also disposes its hold timer, so no delayed release fires after
        /// disposal.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                function?.Dispose();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            // Ensure that the Dispose() is run only once and not later during the finalize process
            // http://msdn.microsoft.com/library/b1yfkh5e(VS.71).aspx
            GC.SuppressFinalize(this);
        }
        #endregion

    }

    /// <summary>
    /// Wraps an original function so that every release is followed at once by an AbortCycle. It
    /// uses the same control and function pairing as PressHoldSwitch, with no timing and no cached
    /// LED value.
    /// </summary>
    public class PressReleaseSwitch
    {
        private readonly ReleaseControl control;
        private readonly ReleaseFunction function;
        private readonly bool passLegendsThrough;
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("PressReleaseSwitch");

        public PressReleaseSwitch( FunctionId originalFunctionId, string pressReleaseSwitchFunctionName, string[] releaseSwitchFunctionLegends = null,
                                   AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Local )
        {
            // Same legend rule as PressHoldSwitch: with no legends the function shows "----" and
            // the flag is passed to PassOnPrepareData.
            passLegendsThrough = null == releaseSwitchFunctionLegends;

            var inputcapion = releaseSwitchFunctionLegends ?? DefaultLegends;

            // The control name is the function name with "PressReleaseSwitchControl" appended
            // directly, with no separator.
            control = new ReleaseControl($"{pressReleaseSwitchFunctionName}PressReleaseSwitchControl", originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            function = new ReleaseFunction(pressReleaseSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, inputcapion);

            Assigner.TheAssigner.AssignById(control, originalFunctionId, originalFunctionLocation);
        }

        private static readonly string[] DefaultLegends = { "----" };

        public bool PassLegendsThrough => passLegendsThrough;

        /// <summary>
        /// Mirrors the original function's LED value onto the release function's displays; nothing
        /// is cached here.
        /// </summary>
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            function.SendToDisplays(ledValueEventArgs);
        }

        #region private nested class
        /// <summary>
        /// Control side: receives the original function's display and prepare data and passes them
        /// to the owner and its function.
        /// </summary>
        private class ReleaseControl : AssignerControl
        {
            private readonly PressReleaseSwitch owner;

            public ReleaseControl(string name, AssignerRegularity regularity, int regular, int index, PressReleaseSwitch owner) :
                base(name, regularity, regular, index)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Values other than LedValueEventArgs are traced as errors and not displayed.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                var ev = e as LedValueEventArgs;
                if (null != ev)
                {
                    owner.ControlDisplayValueChanged(ev);
                }
                else
                {
                    Tracer.TraceEvent(TraceEventType.Error, default(int), @"PressReleaseSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                }
            }
            
            /// <summary>
            /// Copies prepare data from the original function onto the release function, with
            /// legends passed through when none were given.
            /// </summary>
            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, owner.function, owner.PassLegendsThrough, true, true, true);
            }
        }

        /// <summary>
        /// Function side: takes switch input and forwards it through the owner's control, adding an
        /// AbortCycle after each release.
        /// </summary>
        private class ReleaseFunction : AssignerFunction
        {
            private readonly PressReleaseSwitch owner;
            /// <summary>
            /// Records the last switch value sent through the control; it is updated on every send.
            /// </summary>
            private SwitchEventType lastSentValue;

            public ReleaseFunction(string name, AssignerRegularity regularity, int regular, int index, PressReleaseSwitch owner, string[] legends) :
                base(name, regularity, regular, index, DisplayAs.LedSteady, null, InputValidity.DisplayAndApp,OutputValidity.DisplayAndApp,DisplayUnits.Generic, LedColourType.Automatic, addFunction:true)
            {
                this.owner = owner;
                AddLegends(legends);
            }

            /// <summary>
            /// Switch input is always forwarded. Only an Open adds a second message, and other
            /// types are traced as errors.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                var ev = e as SwitchValueEventArgs;
                if (null != ev)
                {
                    // A release produces two sends in order: the Open itself, then an AbortCycle
                    // for the same surface.
                    if ( ev.SwitchValue == SwitchEventType.Open)
                    {
                        // The Open must go first so the original function sees the release before
                        // the cycle is aborted.
                        SendViaControl(ev);
                        SendViaControl(new SwitchValueEventArgs( SwitchEventType.AbortCycle, ev.SurfaceId ) );
                    }
                    else if (ev.SwitchValue == SwitchEventType.AbortCycle && lastSentValue != SwitchEventType.AbortCycle)
                    {
                        SendViaControl(ev);
                    }
                    else
                    {
                        SendViaControl(ev);
                    }
                }
                else
                {
                    Tracer.TraceEvent(TraceEventType.Error, default(int), @"PressReleaseSwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                }
            }

            private void SendViaControl(SwitchValueEventArgs args)
            {
                Tracer.TraceEvent(TraceEventType.Verbose, default(int), @"Adaptor sending {0} to underlying function via control", args.SwitchValue);
                // Updated before the send, so lastSentValue already reflects this value while the
                // control delivers it.
                lastSentValue = args.SwitchValue;
                owner.control.Send(args);
            }
        }
        #endregion


    }

    /// <summary>
    /// Function that forwards input to a primary function and, for real values, also drives one or
    /// more linked functions. Each linked function gets a value derived from the change in the
    /// primary's last displayed value and the linked function's own last displayed value.
    /// </summary>
    public class RealLinkedAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Shared instance, also assigned by reference as this function's PrepareData when none has
        /// arrived yet.
        /// </summary>
        private static readonly PrepareEventArgs DefaultPrepareData = new PrepareEventArgs
        {
            InputValid = InputValidity.App,
            OutputValid = OutputValidity.App,
        };
        /// <summary>
        /// How a linked value follows the primary. Unchanged copies the primary value. Delta and
        /// NegateDelta add or subtract the primary's change. Factor and InvertFactor scale by the
        /// primary's ratio or its inverse.
        /// </summary>
        public enum LinkBehaviour
        {
            Unchanged = default,
            Delta,
            NegateDelta,
            Factor,
            InvertFactor
        }

        /// <summary>
        /// Control attached to the primary function; its display and prepare events feed this
        /// function's own displays and prepare data.
        /// </summary>
        private readonly EventAssignerControl primaryControl;
        /// <summary>
        /// The primary's last displayed real value while its output is valid, else null; every
        /// behaviour except Unchanged needs it.
        /// </summary>
        private double? lastPrimaryValue;
        /// <summary>
        /// Each linked function's control with its behaviour and the state last seen from its
        /// displays.
        /// </summary>
        private readonly Dictionary<EventAssignerControl,LinkState> linkedControls;

        /// <summary>
        /// Per-link state updated from the linked control's prepare and display events and read by
        /// Input.
        /// </summary>
        private class LinkState
        {
            private readonly LinkBehaviour behaviour;

            public LinkState(LinkBehaviour behaviour)
            {
                this.behaviour = behaviour;
            }

            public bool IsOutputValid { get; set; }
            public double? LastDisplayedRealValue { get; set; }
            public LinkBehaviour LinkBehaviour => behaviour;
        }

        /// <summary>
        /// Creates and assigns the primary control, then one control per linked function. Each
        /// control subscribes to its prepare and display events before it is assigned.
        /// </summary>
        public RealLinkedAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, NetworkFunctionId primaryFunctionId, Dictionary<NetworkFunctionId,LinkBehaviour> linkedFunctions) :
            base(name, regularity, regular, index,DefaultPrepareData.DisplayAs, null, InputValidity.DisplayAndApp ,OutputValidity.DisplayAndApp, DisplayUnits.Generic, LedColourType.Automatic, addFunction: true)
        {
            // linkedFunctions is dereferenced below, so it must not be null.
            PriroraAssert.Assert(linkedFunctions!=null);

            LinkIsActive = true;

            // Primary control id is "<name>.RealLinkedAdaptor.PrimaryCtrl" with the primary
            // function's regularity, regular and index.
            primaryControl = new EventAssignerControl(MakeControlId(primaryFunctionId,true));
            
            primaryControl.PrepareChanged  += OnPrimaryPrepareChanged;

            primaryControl.DisplayChanged  += OnPrimaryDisplayChanged;

            Assigner.TheAssigner.AssignById(primaryControl, primaryFunctionId, primaryFunctionId.Location);

            // Each link starts with IsOutputValid false and no displayed value, so Input sends
            // nothing for it until its prepare and display events have arrived, except for
            // Unchanged links.
            linkedControls = linkedFunctions
                .ToDictionary(pair => new EventAssignerControl(MakeControlId(pair.Key, false)), 
                              pair => new LinkState(pair.Value));

            // Pairs each new control with a function id by walking both key collections in step,
            // then subscribes the control and assigns it to that function.
            foreach (var pair in linkedControls.Keys.Zip(linkedFunctions.Keys, (ctrl, fn) => new { ctrl, fn }))
            {
                pair.ctrl.PrepareChanged += OnLinkedPrepareChanged;

                pair.ctrl.DisplayChanged += OnLinkedDisplayChanged;

                Assigner.TheAssigner.AssignById(pair.ctrl, pair.fn,pair.fn.Location);
            }
        }

        /// <summary>
        /// Convenience form for a single linked function; it wraps the id and behaviour in a
        /// one-entry dictionary.
        /// </summary>
        public RealLinkedAssignerFunction( string name, AssignerRegularity regularity, int regular, int index, NetworkFunctionId primaryFunctionId, NetworkFunctionId linkedFunctionId, LinkBehaviour linkedBehaviour) : 
            this(name,regularity,regular,index,primaryFunctionId, new Dictionary<NetworkFunctionId, LinkBehaviour>{ { linkedFunctionId, linkedBehaviour } } )
        {
        }

        /// <summary>
        /// Linked controls get "&lt;name&gt;.RealLinkedAdaptor.Ctrl", and the primary gets
        /// "PrimaryCtrl".
        /// </summary>
        private static ControlId MakeControlId( FunctionId functionId, bool isPrimary )
        {
            return new ControlId( $"{functionId.Name}.RealLinkedAdaptor.{(isPrimary?"Primary":"")}Ctrl", functionId.Regularity, functionId.Regular, functionId.Index );
        }

        public bool LinkIsActive { get; set; }

        

        /// <summary>
        /// Prepare data received from the primary is kept as it is; the App-only default is used
        /// only while none has arrived.
        /// </summary>
        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = DefaultPrepareData;
            }
        }

        /// <summary>
        /// The primary's output counts as valid only when its prepare data says App, so the default
        /// prepare data counts as valid.
        /// </summary>
        private bool PrimaryOutputIsValid()
        {
            return PrepareData?.OutputValid == OutputValidity.App;
        }

        /// <summary>
        /// Adopts the primary's prepare data as this function's own, so controls assigned here are
        /// prepared like the primary.
        /// </summary>
        private void OnPrimaryPrepareChanged(object sender, PrepareEventArgs e)
        {
            PrepareData = e;

            if (!PrimaryOutputIsValid())
            {
                // An invalid primary output clears the baseline, which stops every delta and
                // factor link until a new primary value is displayed.
                lastPrimaryValue = null;
            }

            // Re-prepares this function's controls with the new data without asking for a display
            // call.
            PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
        }

        /// <summary>
        /// Every primary display value is mirrored to this function's displays; only real values
        /// shown while the output is valid become the baseline.
        /// </summary>
        private void OnPrimaryDisplayChanged(object sender, ValueEventArgs e)
        {
            if ( PrimaryOutputIsValid())
            {
                var rv = e as RealValueEventArgs;
                if (null != rv)
                {
                    lastPrimaryValue = rv.RealValue;
                }
            }

            // Forwarded even when the primary output is invalid or the value is not real.
            SendToDisplays(e);
        }

        /// <summary>
        /// Records from the prepare data whether a linked function's output counts as valid;
        /// senders that are not one of this function's linked controls are ignored.
        /// </summary>
        private void OnLinkedPrepareChanged(object sender, PrepareEventArgs e)
        {
            var eac = sender as EventAssignerControl;

            // ReSharper disable once PossibleNullReferenceException
            if (eac != null && linkedControls.TryGetValue(eac, out var link))
            {
                // Linked functions count as valid only when their output is DisplayAndApp, unlike
                // the primary, which needs App.
                link.IsOutputValid = e.OutputValid == OutputValidity.DisplayAndApp;

                if (!link.IsOutputValid)
                {
                    link.LastDisplayedRealValue = null;
                }
            }
        }

        /// <summary>
        /// Tracks the value a linked function last displayed, used as the base for its next derived
        /// value.
        /// </summary>
        private void OnLinkedDisplayChanged(object sender, ValueEventArgs e)
        {
            var eac = sender as EventAssignerControl;
            var rv = e as RealValueEventArgs;

            // ReSharper disable once PossibleNullReferenceException
            if (eac != null && rv != null && linkedControls.TryGetValue(eac, out var link) &&  link.IsOutputValid)
            {
                // Real values shown while the link is invalid are ignored, so
                // LastDisplayedRealValue stays null after a prepare marks it invalid.
                link.LastDisplayedRealValue = rv.RealValue;
            }
        }

        /// <summary>
        /// Computes and sends linked values first and then always forwards the input unchanged to
        /// the primary, even when linking is off or the value is not real.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            // Turning LinkIsActive off still lets input reach the primary but stops all linked
            // updates.
            if (LinkIsActive )
            {
                var ev = e as RealValueEventArgs;

                if (null != ev)
                {
                    var primaryValue = ev.RealValue;

                    // lastPrimaryValue is not updated here, so the change is measured from the
                    // primary's last displayed value, not from the last input sent.
                    foreach (var pair in linkedControls)
                    {
                        var control = pair.Key;
                        var link = pair.Value;
                        double? linkedValue = null;

                        switch (link.LinkBehaviour)
                        {
                            // Unchanged needs no baseline and no linked display value, so it sends
                            // the primary value as soon as it differs from the linked function's
                            // last displayed value.
                            case LinkBehaviour.Unchanged:
                                linkedValue = primaryValue;
                                break;
                            // Cases whose guard fails leave linkedValue null and send nothing.
                            // Example for all four below: baseline 10, new primary 12, linked
                            // value last shown 5.
                            case LinkBehaviour.Delta when lastPrimaryValue.HasValue:
                            {
                                var lastDisplayed = link.LastDisplayedRealValue;
                                if (lastDisplayed.HasValue)
                                {
                                    // Delta example: 5 + (12 - 10) = 7.
                                    linkedValue = lastDisplayed + (primaryValue - lastPrimaryValue);
                                }
                                break;
                            }
                            case LinkBehaviour.NegateDelta when lastPrimaryValue.HasValue:
                            {
                                var lastDisplayed = link.LastDisplayedRealValue;
                                if (lastDisplayed.HasValue)
                                {
                                    // NegateDelta example: 5 - (12 - 10) = 3.
                                    linkedValue = lastDisplayed - (primaryValue - lastPrimaryValue);
                                }
                                break;
                            }
                            // Skipped when the baseline is 0, since it is the divisor below.
                            case LinkBehaviour.Factor when lastPrimaryValue.HasValue && !lastPrimaryValue.Equals(0.0):
                            {
                                var lastDisplayed = link.LastDisplayedRealValue;
                                if (lastDisplayed.HasValue)
                                {
                                    // Factor example: 5 * (12 / 10) = 6.
                                    linkedValue = lastDisplayed * (primaryValue / lastPrimaryValue);
                                }

                                break;
                            }
                            // The guard only needs a baseline; a zero new primary value is checked
                            // separately because it is the divisor.
                            case LinkBehaviour.InvertFactor when lastPrimaryValue.HasValue:
                            {
                                // Here the new primary value is the divisor, so an input of 0
                                // sends nothing for this link.
                                if (!primaryValue.Equals(0.0))
                                {
                                    var lastDisplayed = link.LastDisplayedRealValue;
                                    if (lastDisplayed.HasValue)
                                    {
                                        // InvertFactor example: 5 * (10 / 12), about 4.17.
                                        linkedValue = lastDisplayed * (lastPrimaryValue / primaryValue);
                                    }
                                }

                                break;
                            }
                        }

                        // A value equal to the one last displayed is not sent again, which avoids
                        // a redundant update to the linked function.
                        if (linkedValue.HasValue && !linkedValue.Equals(link.LastDisplayedRealValue))
                        {
                            control.Send(new RealValueEventArgs(linkedValue.Value));
                        }
                    }
                }
            }

            // Sent after all linked controls, so linked functions receive their values before the
            // primary sees the input.
            primaryControl.Send(e);
        }
    }
}
