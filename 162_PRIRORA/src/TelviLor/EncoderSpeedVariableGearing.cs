using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace TelviLor
{
    /// <summary>
    /// Estimates the turning rate of an encoder from the deltas received within
    /// a fixed time window and derives gearing multipliers from that rate.
    /// </summary>
    class EncoderSpeedVariableGearing
    {
        static readonly SeverityTraceSource trace = new SeverityTraceSource("EncoderSpeedVariableGearing", SourceLevels.Warning);

        /// <summary>
        /// A sequential list of deltas which have arrived.
        /// </summary>
        private readonly Queue<TurnRegister> turns = new Queue<TurnRegister>();

        /// <summary>
        /// A delta and the tick count at which it was received.
        /// </summary>
        class TurnRegister
        {
            private int delta;
            private int receivedTickCount;

            /// <summary>
            /// The accumulated delta.
            /// </summary>
            public int Delta
            { 
                get { return delta; }
                set { delta = value; }
            }

            /// <summary>
            /// The tick count when received.
            /// </summary>
            public int ReceivedTickCount
            { 
                get { return receivedTickCount; }
                set { receivedTickCount = value; }
            }
        }

        /// <summary>
        /// Speed above which the highest gearing is used.
        /// </summary>
        private const double high = 2.5;

        /// <summary>
        /// Speed above which the gearing rises exponentially.
        /// </summary>
        private const double threshold = 0.75;

        /// <summary>
        /// Speed above which no attenuation is applied.
        /// </summary>
        private const double lowThreshold = 0.4;

        /// <summary>
        /// Speed below which the lowest gearing is used.
        /// </summary>
        private const double throttleThreshold = 0.1;

        /// <summary>
        /// Gearing used above the high speed.
        /// </summary>
        private const double highSpeedScaler = 2d;

        /// <summary>
        /// Gearing used below the throttle speed.
        /// </summary>
        private const double slowScaler = 0.4;

        /// <summary>
        /// Overall factor applied to the gearing.
        /// </summary>
        private const double overallScaler = 0.75;

        /// <summary>
        /// Gearing used between the low and the moderate speed.
        /// </summary>
        private const double easyRange = 1d;

        /// <summary>
        /// Speed above which the highest scroll count multiplier is used.
        /// </summary>
        private const double secondRange = 5;

        /// <summary>
        /// The highest scroll count multiplier.
        /// </summary>
        private const int FixedThreeBitScheme = 5;

        /// <summary>
        /// The period (ms) over which deltas are averaged.
        /// </summary>
        private const int fixedMillisecondPeriodOfEncoderDeltaInterval = 50;

        /// <summary>
        /// The sum of the deltas within the averaging period.
        /// </summary>
        private int totalDeltaValueOverProblemWindow;

        /// <summary>
        /// The most recently added turn.
        /// </summary>
        private TurnRegister lastTurn;

        /// <summary>
        /// The number of ticks per control change sample.
        /// </summary>
        private readonly int updateResponseDelayRange;

        /// <summary>
        /// The current averaged rate.
        /// </summary>
        private double calibratedTicksPerSecondOfEncoderSamples;

        /// <summary>
        /// locks for the data structures used by a producer/consumer scheme
        /// </summary>
        private readonly object syncObj = new object();

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="ticksPerControlChangeSample">number of ticks (not degrees) per update</param>
        public EncoderSpeedVariableGearing(int ticksPerControlChangeSample)
        {
            updateResponseDelayRange = ticksPerControlChangeSample;
        }

        /// <summary>
        /// Add a new sample to the list of encoder deltas and recalculate the rate.
        /// </summary>
        /// <param name="encoderDeltaSample">the latest value to put in our list and re-average with</param>
        public void AddEncoderDelta(int encoderDeltaSample)
        {
            // TickCount wraps around; the uint differences below keep ages right across the wrap.
            int currentTickCount = Environment.TickCount;

            lock (syncObj)
            {
                // throw out any entries older than fixedMillisecondPeriodOfEncoderDeltaInterval

                while (turns.Count > 0)
                {
                    TurnRegister peekedTurnAtTime = turns.Peek();

                    // The difference is computed as uint so a wrapped tick count still gives a
                    // small positive age.
                    uint ageOverProblemWindow = (uint)(currentTickCount - peekedTurnAtTime.ReceivedTickCount);

                    if (ageOverProblemWindow <= fixedMillisecondPeriodOfEncoderDeltaInterval)
                    {
                        break;	// the rest of the queue is newer
                    }

                    TurnRegister turnDroppedFromQueue = turns.Dequeue();

                    // if lastTurn points to this one being thrown away, forget about it

                    if (turnDroppedFromQueue == lastTurn)
                    {
                        // The next delta must then start a new entry instead of adding to a
                        // dropped one.
                        lastTurn = null;
                    }

                    // Keeps the running sum equal to the sum of the deltas still queued.
                    totalDeltaValueOverProblemWindow -= turnDroppedFromQueue.Delta;
                }

                // deltas received at the same tick count are accumulated in the same entry

                if ((lastTurn != null) && (lastTurn.ReceivedTickCount == currentTickCount))
                {
                    // Deltas at the same tick are merged so the window has at most one entry per
                    // tick.
                    lastTurn.Delta += encoderDeltaSample;
                }
                else
                {
                    TurnRegister turnEnqueuedAtTick = new TurnRegister { Delta = encoderDeltaSample, ReceivedTickCount = currentTickCount };

                    turns.Enqueue(turnEnqueuedAtTick);

                    lastTurn = turnEnqueuedAtTick;
                }

                totalDeltaValueOverProblemWindow += encoderDeltaSample;

                var firstTurnAtInterval = turns.Peek();
                double averagedTranslationRate;

                uint intervalWindowSample = (uint)(currentTickCount - firstTurnAtInterval.ReceivedTickCount);

                if (intervalWindowSample == 0)
                {
                    averagedTranslationRate = 0;	// to avoid div by 0
                }
                else
                {
                    // The oldest entry's delta is left out because it marks the start of the
                    // window rather than movement within it; e.g. deltas 2 at t0 and 3 at t0+20
                    // give 3/20 per ms.
                    int overallDelta = totalDeltaValueOverProblemWindow - firstTurnAtInterval.Delta;

                    averagedTranslationRate = ((double)overallDelta / intervalWindowSample);

                    trace.TraceEvent(TraceEventType.Verbose, "delta {0} at ticks {1} gives delta sum {2} during window of {3} ticks", encoderDeltaSample, currentTickCount, overallDelta, intervalWindowSample);
                }

                // The per-ms rate is scaled to per second and divided by the ticks per sample;
                // e.g. 0.15 per ms with 24 ticks gives 6.25.
                calibratedTicksPerSecondOfEncoderSamples = averagedTranslationRate * 1000d / updateResponseDelayRange;
            }

            trace.TraceEvent(TraceEventType.Information, "Incoming delta {0} gives new averaged rate {1:F3} turns/s", encoderDeltaSample, calibratedTicksPerSecondOfEncoderSamples);
        }

        /// <summary>
        /// Returns the multiplier to apply to incoming deltas for the current speed.
        /// </summary>
        /// <returns>The gearing multiplier.</returns>
        public double GetDeltaGearingMultiplier()
        {
            // The rate is read without syncObj; direction is ignored.
            double deltaSpeed = Math.Abs(calibratedTicksPerSecondOfEncoderSamples);
            double scaler;

            //
            // HIGH: very fast, use the highest gearing.
            //
            if (deltaSpeed > high)
            {
                scaler = highSpeedScaler;
            }
            else
            {
                //
                // MODERATE to HIGH: exponential rise.
                //
                if (deltaSpeed > threshold)
                {
                    // The curve runs from 1 at 0.75 to 2 at 2.5, meeting highSpeedScaler with no
                    // jump; e.g. 1.625 gives 2^0.5, about 1.41.
                    scaler = Math.Pow(2, (deltaSpeed - threshold) / (high - threshold));
                }
                else
                {
                    //
                    // EASY: use multiplier 1.0
                    //
                    if (deltaSpeed > lowThreshold)
                    {
                        scaler = easyRange;
                    }
                    else
                    {
                        //
                        // MODERATE: some attenuation
                        //
                        if (deltaSpeed > throttleThreshold)
                        {
                            // The curve runs from 0.4 at 0.1 to 1 at 0.4, meeting both
                            // neighbouring bands; e.g. 0.25 gives 0.4^0.5, about 0.63.
                            scaler = Math.Pow(lowThreshold, (lowThreshold - deltaSpeed) / (lowThreshold - throttleThreshold));
                        }
                        else
                        {
                            //
                            // SLOW: highest attenuation
                            //
                            scaler = slowScaler;
                        }
                    }
                }
            }

            // Every band is scaled by 0.75, so the result ranges from 0.3 to 1.5.
            double returnValue = scaler * overallScaler;
            trace.TraceEvent(TraceEventType.Verbose, "GetDeltaGearingMultiplier: Current speed {0} so speed gearing {1:F3}, returning overall {2:F3}", deltaSpeed, scaler, returnValue);
            return returnValue;
        }

        /// <summary>
        /// Returns how many times an incoming delta should be applied for the current speed.
        /// </summary>
        /// <returns>A multiplier from 1 to 5.</returns>
        public int GetScrollCountMultiplier()
        {
            double absoluteDeltaSpeed = Math.Abs(calibratedTicksPerSecondOfEncoderSamples);
            int result;

            if (absoluteDeltaSpeed > secondRange)
            {
                result = FixedThreeBitScheme;
            }
            else
            {
                if (absoluteDeltaSpeed > 1d)
                {
                    // The curve runs from 1 at speed 1 to 5 at speed 5; e.g. speed 3 gives 5^0.5,
                    // about 2.24, which rounds to 2.
                    result = Convert.ToInt32(Math.Pow(5D, (absoluteDeltaSpeed - 1) / 4));
                }
                else
                {
                    result = 1;
                }
            }

            trace.TraceEvent(TraceEventType.Verbose, "GetScrollCountMultiplier: Current speed {0} so returning gearing {1}", absoluteDeltaSpeed, result);
            return result;
        }
    }
}
