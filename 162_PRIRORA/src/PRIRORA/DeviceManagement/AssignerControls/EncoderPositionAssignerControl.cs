using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using TelviLor;
using System.Threading;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// An AssignerControl for binding encoder position based inputs.
    /// 
    /// Supported PrepareMessages:
    /// DeltaPrepareEventArgs (encoder ticks are sent as DeltaValueEventArgs)
    /// PrepareEventArgs implementing IRequiresScrollInput (encoder ticks are sent as ScrollValueEventArgs)
    /// RealPrepareEventArgs (the encoder position is sent as RealValueEventArgs following the law)
    ///
    /// Supported ValueMessages:
    /// RealValueEventArgs (moves the encoder position to the displayed value)
    /// 
    /// An encoder movement is only accepted once three ticks in one direction have accumulated.
    /// </summary>
    public class EncoderPositionAssignerControl : TileInputAssignerControl, IDisposable, ISupportsFineAdjust, IHandlesTileDisconnect
    {
        /// <summary>
        /// The mode is chosen in Prepare from the prepare event type and decides what an accepted
        /// encoder movement sends.
        /// </summary>
        enum ProcessMode
        {
            EncoderPosition,
            VariableGearingKeyboard,
            KeyboardDetented,
            InputInvalid
        }

        private static SeverityTraceSource s_trace = new SeverityTraceSource("EncoderPositionAssignerControl", SourceLevels.Warning);
        private static readonly LedValueEventArgs s_ledOn = LedValueEventArgs.On;

        // How many steps constitute a full 360 degrees of encoding?
        private const int EncoderStepsPerRevolution = 96;

        // Scaling applied to the encoder movement in fine mode.
        private const double EncoderFineModeFactor = 0.125;

        // Hold-off time in milliseconds after a movement when detented.
        private const int EncoderDetentDelay = 1500;

        // Hold-off time in milliseconds after a movement when not detented.
        private const int EncoderOtherDelay = 500;

        // Encoder position matching the last displayed value.
        private double m_currentPositionValue;

        // Encoder position that deltas are applied to while the hold-off timer runs.
        private double m_baseLineValue;

        // Travel multiplier from the last RealPrepareEventArgs.
        private double m_travelMultiplier;

        // Hold-off timer restarted on each encoder movement.
        private readonly Timer m_updateTimer;

        // To know if the hold off timer is active.
        private bool m_delayNormalDelta;

        // Accumulated ticks not yet converted into scroll steps.
        private int m_accumulatedDelta;

        // The last time we recieved an encoderdelta.
        private int? m_tickCountAtLastRotation;

        // Ticks accumulated in one direction before a movement is accepted.
        private int m_accumulatedDeltaInModifiedModes;

        private bool m_reallyEncoderMoved;

        private double? m_activeNullPoint;

        private EncoderSpeedVariableGearing m_currentVariableGearingResolver;

        // Whether the position wraps around at the ends of its range.
        private bool m_infiniteRotation;

        // Whether the user is touching the encoder, if known.
        private bool? m_isTouching;

        private ProcessMode m_currentProcessMode = ProcessMode.InputInvalid;

        private readonly List<IDisplayer> m_subDisplayers;
        protected PrepareEventArgs m_ledPrepareEventArgs;
        private PrepareEventArgs m_lastPrepareEventArgs;
        private readonly LedAssignerOutputHandler m_ledAssignerOutput;
        private ILaw m_lastLaw;

        private bool m_fineMode;

        private readonly bool m_detentedIsConfigured;
        private readonly bool m_configuredToSendVariableGearing;
        private readonly bool m_configuredToSendVariableKeyboard;
        private readonly bool m_configuredToNullSensitiveGearing;
        private readonly double m_valueGearingFactor;

        /// <summary>
        /// Construct an encoder position assigner.
        /// </summary>
        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            TileInput encoderDeltaTileInput,
            TileLed tileLed,
            IDisplayer ledDisplay,
            bool detented = false,
            bool speedVariableValueGearing = false,
            bool speedVariableScrollGearing = false,
            bool nullSensitiveGearing = false,
            double valueGearingFactor = 1.0)
            : this(name, regularity, regular, index, encoderDeltaTileInput, tileLed,
                null, ledDisplay, detented, speedVariableValueGearing, speedVariableScrollGearing,
                nullSensitiveGearing, valueGearingFactor)
        {
        }

        /// <summary>
        /// Construct an encoder position assigner.
        /// </summary>
        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            TileInput encoderDeltaTileInput,
            TileLed tileLed,
            IDisplaysLegendOrValue bitmapDisplay,
            bool detented = false)
            : this(name, regularity, regular, index, encoderDeltaTileInput, tileLed,
                bitmapDisplay, null, detented)
        {
        }

        /// <summary>
        /// This is the full constructor which allows the user to specify variable gearing.
        /// </summary>
        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            TileInput encoderDeltaTileInput,
            TileLed tileLed,
            IDisplaysLegendOrValue bitmapDisplay,
            IDisplayer ledDisplay,
            bool detented = false,
            bool speedVariableValueGearing = false,
            bool speedVariableScrollGearing = false,
            bool nullSensitiveGearing = false,
            double valueGearingFactor = 1.0)
            : this(name, regularity, regular, index, encoderDeltaTileInput, tileLed,
                bitmapDisplay == null ? null : new IDisplaysLegendOrValue[] { bitmapDisplay },
                ledDisplay == null ? null : new[] { ledDisplay },
                detented, speedVariableValueGearing, speedVariableScrollGearing,
                nullSensitiveGearing, valueGearingFactor)
        {
        }

        /// <summary>
        /// An encoder without an LED or display of its own (the control tile's brightness encoders, 193).
        /// </summary>
        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            TileInput encoderDeltaTileInput)
            : this(name, regularity, regular, index, encoderDeltaTileInput, (TileLed)null)
        {
        }

        /// <summary>
        /// This is the main constructor.
        /// </summary>
        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            TileInput encoderDeltaTileInput,
            TileLed tileLed,
            IEnumerable<IDisplaysLegendOrValue> bitmapDisplays = null,
            IEnumerable<IDisplayer> ledDisplays = null,
            bool detented = false,
            bool speedVariableValueGearing = false,
            bool speedVariableScrollGearing = false,
            bool nullSensitiveGearing = false,
            double valueGearingFactor = 1.0)
            : base(name, regularity, regular, index, encoderDeltaTileInput)
        {
            m_detentedIsConfigured = detented;
            m_configuredToNullSensitiveGearing = nullSensitiveGearing;
            m_valueGearingFactor = valueGearingFactor;

            if (tileLed != null)
            {
                m_ledAssignerOutput = new LedAssignerOutputHandler(tileLed, LedAssignerOutputHandler.Flags.None);
            }

            m_updateTimer = new Timer(TimerCallback);

            m_subDisplayers = ledDisplays != null ? ledDisplays.ToList() : null;
            if (bitmapDisplays != null)
            {
                m_subDisplayers = m_subDisplayers ?? new List<IDisplayer>();
                m_subDisplayers.Add(new TileBitmapValueLegendDisplayer(bitmapDisplays, this));
            }
            // An empty list is turned into null so later code only needs a null check.
            if (m_subDisplayers?.Count == 0)
            {
                m_subDisplayers = null;
            }

            m_configuredToSendVariableGearing = speedVariableValueGearing;
            m_configuredToSendVariableKeyboard = speedVariableScrollGearing;
            if (m_configuredToSendVariableGearing || m_configuredToSendVariableKeyboard)
            {
                // The resolver exists only when a speed-variable flag is set; every later use is
                // guarded by one of those flags.
                m_currentVariableGearingResolver = new EncoderSpeedVariableGearing(EncoderStepsPerRevolution);
            }
        }

        protected void PrepareLed(PrepareEventArgs e)
        {
            m_ledAssignerOutput?.HandlePrepare(e);
        }

        protected void DisplayOnLed(ValueEventArgs e)
        {
            m_ledAssignerOutput?.HandleDisplay(e);
        }

        /// <summary>
        /// Prepares the LED and the sub-displayers and selects how encoder movements are processed.
        /// </summary>
        public override void Prepare(PrepareEventArgs e)
        {
            // This make make sure button LED displays are correct.
            PrepareEventArgs ledPrepare = new PrepareEventArgs
            {
                InputValid = InputValidity.Invalid,
                OutputValid = e.InputValid == InputValidity.Valid ? OutputValidity.Controllable : OutputValidity.Invalid,
                DisplayAs = DisplayAs.Regular,
                BaseColour = e.BaseColour
            };

            // The LED is always prepared as a non-input output that is controllable only while the
            // function input is valid.
            m_ledPrepareEventArgs = ledPrepare;
            PrepareLed(ledPrepare);
            DisplayOnLed(s_ledOn);
            // Preparing drops partly accumulated ticks and stops the hold-off timer, so a new
            // assignment starts with a fresh three-tick threshold.
            ResetMovementState();

            if (!e.Equals(m_lastPrepareEventArgs))
            {
                // Clone prepare event here so that we can't by accident modify the prepare argument object as it is cached.
                m_lastPrepareEventArgs = (PrepareEventArgs) e.Clone();
            }

            if (e is RealPrepareEventArgs)
            {
                var realPrepareEventArgs = (RealPrepareEventArgs) e;

                // The law maps function values onto encoder positions 0 to 96, one revolution.
                m_lastLaw = LawBuilder.MakeMeALaw(realPrepareEventArgs, EncoderStepsPerRevolution, 0, 0.25, false, null);
                m_travelMultiplier = realPrepareEventArgs.TravelMultiplier;
                m_infiniteRotation = realPrepareEventArgs.InfiniteRotation;
                // A NaN null value means there is no null point; otherwise the null point is
                // stored in encoder-position units.
                m_activeNullPoint = double.IsNaN(realPrepareEventArgs.NullValue) ? (double?)null : m_lastLaw.FunctionToControl(realPrepareEventArgs.NullValue);
            }
            else
            {
                m_lastLaw = null;
                m_infiniteRotation = false;
                m_travelMultiplier = 1.0;
                m_activeNullPoint = null;
            }

            // Handle Legacy InputInvalid.
            if (e.InputValid != InputValidity.Valid)
            {
                m_currentProcessMode = ProcessMode.InputInvalid;
            }
            else
            {
                // Other legacy behaviour.
                if ((e is DeltaPrepareEventArgs))
                {
                    m_currentProcessMode = ProcessMode.VariableGearingKeyboard;
                }
                else if (e is IRequiresScrollInput)
                {
                    m_currentProcessMode = ProcessMode.KeyboardDetented;
                }
                else
                {
                    // Otherwise the encoder position is sent as a real value.
                    m_currentProcessMode = ProcessMode.EncoderPosition;
                }
            }

            // Tell the sub-displayers about the message incase they want it.
            if (m_subDisplayers != null)
            {
                foreach (IDisplayer subDisplayer in m_subDisplayers)
                {
                    subDisplayer.RequestPrepare(e);
                }
            }
        }

        public override void HandleEvent(int encoderDelta)
        {
            // The time of each tick is recorded so Display can report how long ago the encoder
            // last moved.
            m_tickCountAtLastRotation = Environment.TickCount;

            if (m_lastPrepareEventArgs == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "HandleEvent: Prepare never called for {0}", Id);
            }

            // Check if the timer work has been completed and if so, reset the baseLineValue
            if (!m_delayNormalDelta)
            {
                // The baseline restarts from the displayed position only once the hold-off has
                // expired. During the hold-off, ticks build on the baseline so a lagging display
                // does not pull the position back.
                m_baseLineValue = m_currentPositionValue;
            }

            // Check if we need to apply a scaling factor for variable gearing.
            m_currentVariableGearingResolver?.AddEncoderDelta(encoderDelta);

            // Until a movement has been accepted, accumulate ticks in one direction.
            if (!m_reallyEncoderMoved)
            {
                // Ticks continuing the current direction add up, while a reversal restarts the
                // count. When detented, ticks in either direction are simply summed.
                if ((m_accumulatedDeltaInModifiedModes <= 0 && encoderDelta < 0) ||
                    (m_accumulatedDeltaInModifiedModes >= 0 && encoderDelta > 0) ||
                    m_detentedIsConfigured)
                    m_accumulatedDeltaInModifiedModes += encoderDelta;
                else
                    // if not and the encoder was turned into the other direction, we just start fresh
                    m_accumulatedDeltaInModifiedModes = encoderDelta;

                // check if we reached 3 or -3 before accepting the movement
                int absoluteDelta = Math.Abs(m_accumulatedDeltaInModifiedModes);
                if (absoluteDelta >= 3)
                {
                    m_reallyEncoderMoved = true;
                 
                    // Take the extra out of our delta.
                    if (!m_detentedIsConfigured)
                    {
                        // Non-detented movement passes on only the overshoot beyond three ticks,
                        // signed by the current tick. For example, an accumulated +4 gives 1, -5
                        // gives -2, and exactly ±3 gives 0, so nothing is sent for that tick.
                        encoderDelta = encoderDelta > 0
                            ? absoluteDelta - 3
                            : 3 - absoluteDelta;
                    }
                    else
                    {
                        // Or just use the overshoot amount.
                        encoderDelta = m_accumulatedDeltaInModifiedModes;
                    }

                    // Once accepted, movement stays accepted, and later ticks pass straight
                    // through until the hold-off expires, Prepare runs or touch is released.
                    m_accumulatedDeltaInModifiedModes = 0;               
                }
            }

                // Once we have a valid position update we just give position updates.
                if (m_reallyEncoderMoved && encoderDelta != 0)
                {
                    switch (m_currentProcessMode)
                    {
                        case ProcessMode.EncoderPosition:
                        {
                            // We calculate the delta to maintain the allowable range.
                            double encoderPosDelta = m_fineMode
                                ? m_travelMultiplier * EncoderFineModeFactor
                                : m_travelMultiplier;

                            // Apply User Defined Factor
                            encoderPosDelta *= m_valueGearingFactor;
                            if (m_configuredToSendVariableGearing)
                            {
                                encoderPosDelta *= m_currentVariableGearingResolver.GetDeltaGearingMultiplier();
                            }

                            double delta = encoderDelta*encoderPosDelta;
                            s_trace.TraceEvent(TraceEventType.Verbose, "encoderDelta {0}, applying scaling factor: {1} to give delta {2}", encoderDelta, encoderPosDelta, delta);

                            // Perform null sensitivity if present:
                            if (m_configuredToNullSensitiveGearing && m_activeNullPoint != null && !m_fineMode)
                            {
                                // Null gearing only applies when the null point lies strictly
                                // inside the encoder range (0, 96).
                                if (m_activeNullPoint > 0 && m_activeNullPoint < EncoderStepsPerRevolution)
                                {
                                    double testValue = m_baseLineValue + delta;
                                    var nullTravelled = (m_baseLineValue > m_activeNullPoint.Value &&
                                                         testValue < m_activeNullPoint.Value) ||
                                                        (m_baseLineValue < m_activeNullPoint.Value &&
                                                         testValue > m_activeNullPoint.Value);

                                    if (nullTravelled)
                                    {
                                        // A move that would cross the null point is shortened to
                                        // stop exactly on it, so the null cannot be skipped past
                                        // in one tick.
                                        delta = m_activeNullPoint.Value - m_baseLineValue;
                                        s_trace.TraceEvent(TraceEventType.Verbose, "null sensitive gearing modified delta to {0} to hit null point.", delta);
                                    }
                                    else
                                    {
                                        // The distance is measured as a fraction of a revolution,
                                        // so the 0.0025 threshold is 0.24 encoder steps.
                                        double nullDistance = Math.Abs(
                                            (m_baseLineValue - m_activeNullPoint.Value)/EncoderStepsPerRevolution);
                                        if (nullDistance <= 0.0025)
                                        {
                                            // The factor runs from 0.013 at the null to 1 at the
                                            // threshold. For example, halfway gives about 0.114.
                                            // Sitting exactly on the null gives 0.013, so leaving
                                            // it takes many ticks.
                                            double factor = Math.Pow(0.013, 1.0 - nullDistance/0.0025);
                                            delta *= factor;
                                            s_trace.TraceEvent(TraceEventType.Verbose, "null sensitive gearing modified delta by factor of {0} to {1}", factor, delta);
                                        }
                                    }
                                }
                            }

                            // With infinite rotation the position wraps; for example -2 becomes 94
                            // and 100 becomes 4. Exactly 96 is left as it is.
                            m_baseLineValue += delta;
                            if (m_infiniteRotation)
                            {
                                if (m_baseLineValue < 0 || m_baseLineValue > EncoderStepsPerRevolution)
                                {
                                    // Performs a margin wrap (new style) this one allows fractional parts to cross over.
                                    m_baseLineValue = 0.0 + ((m_baseLineValue - 0.0) % EncoderStepsPerRevolution);
                                    if (m_baseLineValue < 0)
                                    {
                                        m_baseLineValue += EncoderStepsPerRevolution;
                                    }
                                }
                            }
                            // The clamp to [0,96] bounds non-wrapping controls; wrapped values are
                            // already within range.
                            if (m_baseLineValue < 0)
                            {
                                m_baseLineValue = 0;
                            }
                            else if (m_baseLineValue > EncoderStepsPerRevolution)
                            {
                                m_baseLineValue = EncoderStepsPerRevolution;
                            }

                            Send(new RealValueEventArgs(EncoderPosToFunctionValue(m_baseLineValue)));
                            break;
                        }
                        case ProcessMode.VariableGearingKeyboard:
                        {
                            // The ticks-per-unit value is 96 normally and 768 in fine mode, then
                            // divided by the gearing factor; for example, a factor of 2 gives 48.
                            // Convert.ToInt32 rounds the result to the nearest integer.
                            double perTick = EncoderStepsPerRevolution;
                            perTick = m_fineMode ? perTick/EncoderFineModeFactor : perTick;
                            perTick /= m_valueGearingFactor;
                            if (m_configuredToSendVariableGearing)
                            {
                                perTick /= m_currentVariableGearingResolver.GetDeltaGearingMultiplier();
                            }
                            Send(new DeltaValueEventArgs(encoderDelta, Convert.ToInt32(perTick), 1));
                            break;
                        }
                        case ProcessMode.KeyboardDetented:
                        {
                            // Four ticks make one scroll step, and the +2 offset rounds to the
                            // nearest step. For example, an accumulated 2 gives 1 step and leaves
                            // -2, while -3 gives -1 and leaves 1.
                            int keyboardSteps = UpdateKeyboardSteps(encoderDelta);
                            if (m_configuredToSendVariableKeyboard)
                            {
                                keyboardSteps *= m_currentVariableGearingResolver.GetScrollCountMultiplier();
                            }
                            // A tick that completes no whole step sends nothing and stays in the
                            // accumulator.
                            if (keyboardSteps != 0)
                            {
                                Send(new ScrollValueEventArgs(keyboardSteps));
                            }

                            break;
                        }                
                        // Ticks are dropped in this mode, but they still restart the hold-off
                        // timer below.
                        case ProcessMode.InputInvalid:
                            s_trace.TraceEvent(TraceEventType.Verbose, "Ignoring encoder delta as ProcessMode is InputInvalid");
                            break;
                        default:
                            PriroraAssert.Fail("EncoderPositionAssignerControl has an unknown process mode");
                            break;
                    }
                }

            // The one-shot timer restarts on every tick, so the movement state resets only after
            // 1500 ms (detented) or 500 ms of inactivity.
            StartHoldOffTimer();
        }

        private int UpdateKeyboardSteps(int delta)
        {
            // integrate the step
            m_accumulatedDelta += delta;

            // convert to keyboard steps and fraction
            int steps = (int)Math.Floor((m_accumulatedDelta + 2) / 4d);
            m_accumulatedDelta -= 4 * steps;
            return steps;
        }

        public void HandleTouchEvent(bool touched)
        {
            m_isTouching = touched;
            Send(touched ? TouchValueEventArgs.TouchOn : TouchValueEventArgs.TouchOff);
            // Releasing the encoder clears acceptance, so the next movement needs three ticks
            // again. The hold-off timer keeps running.
            if (touched == false)
            {
                // Force an end to a multiple tic behaviour by marking a non-continuing movement.
                m_reallyEncoderMoved = false;
                m_accumulatedDelta = 0;
            }
        }

        void ISupportsFineAdjust.SetFineMode(bool fineMode)
        {
            m_fineMode = fineMode;
        }

        public override void Display(ValueEventArgs e)
        {
            var realValue = e as RealValueEventArgs;
            if ((realValue == null) && (m_currentProcessMode == ProcessMode.EncoderPosition))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "EncoderPositionAssignerControl received unsupported type {0} to display.", e.GetType());
            }

            // Without a law or a real value, the encoder position falls back to 0.
            if ((m_lastLaw != null) && (realValue != null))
            {
                m_currentPositionValue = m_lastLaw.FunctionToControl(realValue.RealValue);
            }
            else
            {
                // No law or no real value to position the encoder from.
                m_currentPositionValue = 0.0;
            }

            bool? isTouching = m_isTouching;

            uint? tickCountSinceLastTick =
                Environment.TickCount - m_tickCountAtLastRotation == null
                ? (uint?) null
                // Cast to unsigned type because if the TickCount rolls over (which is mega-unlikely)
                // the value will result as a negative number and will be wrong.
                : (uint) (Environment.TickCount - m_tickCountAtLastRotation.Value);

            if (m_subDisplayers != null)
            {
                foreach (IDisplayer subDisplayer in m_subDisplayers)
                {
                    subDisplayer.RequestDisplayValue(e, isTouching, tickCountSinceLastTick);
                }
            }
        }

        protected override void ProcessDisconnection()
        {
            // Losing the tile means the encoder can no longer be touched, so release any touch in progress.
            if (m_isTouching == true)
            {
                // TouchOff is sent only when a touch is known to be in progress; a false or
                // unknown touch state sends nothing.
                Send(TouchValueEventArgs.TouchOff);
            }
        }

        public void HandleTileDisconnect()
        {
            ProcessDisconnection();
        }

        private double EncoderPosToFunctionValue(double encoderPosition)
        {
            if (m_lastLaw == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "EncoderPosToFunctionValue called but law is null");
                // Without a law (the prepare was not real-valued), the function value is 0.
                return 0;
            }

            return m_lastLaw.ControlToFunction(encoderPosition);
        }

        private void TimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("TimerCallback");

                // The hold-off time has passed, so the next movement starts afresh.
                ResetMovementState();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "TimerCallback failed with {0}", ex);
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

        private void StartHoldOffTimer()
        {
            int timeToNextTick = m_detentedIsConfigured ? EncoderDetentDelay : EncoderOtherDelay;
            // A period of Infinite makes the timer fire once.
            m_updateTimer.Change(timeToNextTick, Timeout.Infinite);
            m_delayNormalDelta = true;
        }

        private void ResetMovementState()
        {
            m_reallyEncoderMoved = false;
            m_delayNormalDelta = false;
            m_accumulatedDelta = 0;
            // Stopping the timer prevents a pending callback from resetting state again after this
            // reset.
            m_updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_updateTimer.Dispose();

                if (m_subDisplayers != null)
                {
                    foreach (var targetDisplayer in m_subDisplayers)
                    {
                        // Only the legend displayer created in the constructor is disposed;
                        // displayers passed in by the caller are not.
                        var disposable = targetDisplayer as TileBitmapValueLegendDisplayer;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
