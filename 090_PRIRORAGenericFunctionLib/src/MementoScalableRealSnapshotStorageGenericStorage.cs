/*
 * Snapshot storage for real-valued functions whose recalls are relative and whose crossfades glide
 * between clamped values. RelativeUpdate shifts the edit memento by the difference between the
 * live value and the recalled one, using the subclass's ScaleValue rule; the offset subclass adds
 * that difference. AddToCrossfadeCollection records a GlideData with clamped endpoints and
 * registers a percentage fade, after which each FirePercentage call plays an interpolated value
 * until 1.0 plays the exact end value and clears the glide.
 */
using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;

using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    public class OffsetRealSnapshotStorageGenericStorage : ScalableRealSnapshotStorageGenericStorage
    {
        public OffsetRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection, Boolean? dynamicallyAutomateValue = null)
            :base(genericFunction, autoSection, dynamicallyAutomateValue)
        {}

        /// <summary>
        /// Offsets rather than multiplies: result = base + (end - start) * fraction, where base is
        /// newStartValue or else start. E.g. start 2, end 5, fraction 1, newStart 10 gives 13;
        /// start 0, end 10, fraction 0.25 gives 2.5.
        /// </summary>
        public override double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = null)
        {
            return (newStartValue ?? originalStartValue) + (originalEndValue - originalStartValue) * scaleFraction;
        }
    }

    public abstract class ScalableRealSnapshotStorageGenericStorage : SnapshotStorageGenericStorage, IScalesRealFunctionValues
    {
        /// <summary>
        /// The two scaled values are clamped to the function's scaled range and interpolated
        /// between, while GlideEndValue is the unclamped target played at completion.
        /// </summary>
        protected class GlideData
        {
            public double GlideInitialScaledValue { get; set; }
            public double GlideFinalScaledValue   { get; set; }
            public double GlideEndValue           { get; set; }
        }

        /// <summary>
        /// Maps a start, end and fraction to a value, optionally rebased at newStartValue; used for
        /// relative edits with fraction 1 and for glide interpolation.
        /// </summary>
        public abstract double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = null);
        /// <summary>
        /// Set by AddToCrossfadeCollection and read by FirePercentage; null when no glide is
        /// pending.
        /// </summary>
        private GlideData m_glideData;

        protected ScalableRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction
                                                  , AutoSection autoSection
                                                  , Boolean? dynamicallyAutomateValue = null
                                                  )
        : base(genericFunction, autoSection, dynamicallyAutomateValue)
        {}

        /// <summary>
        /// org is the value the current memento recalled, or the init value when none is current;
        /// cur is the live value, so cur minus org is the edit made since recall.
        /// </summary>
        protected override void RelativeUpdate(ISnapshot snapShot)
        {
            var current = this.GetUngroupedValueToUse();
            var snap    = ((RealValueEventArgs)this.GenericFunction.InitValue).RealValue;
            var org     = m_currentMemento == null ? snap : ((RealValueEventArgs)m_currentMemento.Value).RealValue;
            var cur     = ((RealValueEventArgs)current).RealValue;

            if (m_editMemento != null)
            {
                // Moves the existing edit memento by the same delta, e.g. org 2, cur 5 and edit 10
                // give 13 with the offset rule.
                var newValue = ScaleValue(org, cur, 1.0, ((RealValueEventArgs)this.m_editMemento.Value).RealValue);

                m_editMemento.Value = new RealValueEventArgs(newValue);

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe(string.Format("ScalableRealSnapshotStorageGenericStorage: RelativeUpdate: Current is [{0}] Snap is [{1}] Modify is [{2}]", current, org, this.m_editMemento.Value));
                }
            }
            else
            {
                // first time in, we need to update the value based on the snapshot
                var newValue = ScaleValue(org, cur, 1.0, snap);
                // Builds the edit memento from the init value shifted by the delta and adds it to
                // the snapshot, so later calls take the branch above.
                snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, new RealValueEventArgs(newValue)));

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe(string.Format("ScalableRealSnapshotStorageGenericStorage: RelativeUpdate: Adding: Current is [{0}] Snap is [{1}] Modify is [{2}]", current, org, this.m_editMemento.Value));
                }
            }
        }

        /// <summary>
        /// percentage is used unchanged; at 1.0 or more the exact GlideEndValue plays and the glide
        /// ends, otherwise ScaleValue interpolates between the clamped endpoints. Nothing plays
        /// when m_somethingToFire is false or no glide is pending.
        /// </summary>
        public override void FirePercentage(Double percentage)
        {
            var scaledPercentage = percentage;

            if (this.m_somethingToFire)
            {
                // Read once into a local so this call works on one GlideData throughout.
                var glideData = m_glideData;
                if (glideData != null)
                {
                    if (scaledPercentage >= 1.0)
                    {
                        PlayoutValue(new RealValueEventArgs(glideData.GlideEndValue), FunctionNewValueOrigin.SnapshotRecall);
                        m_glideData = null;
                        return;
                    }
                    PlayoutValue(new RealValueEventArgs(ScaleValue(glideData.GlideInitialScaledValue, glideData.GlideFinalScaledValue, scaledPercentage)), FunctionNewValueOrigin.SnapshotRecall);
                }
            }
        }

        /// <summary>
        /// Starts a glide from the live value to the current memento's value, or to the init value
        /// when no memento is current.
        /// </summary>
        protected override void AddToCrossfadeCollection(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
        {
            var genericFunction = this.GenericFunction as RealGenericFunction;
            var glideStartValue = ((RealValueEventArgs)this.GetUngroupedValueToUse()).RealValue;
            var glideEndValue = (m_currentMemento != null) ? ((RealValueEventArgs)m_currentMemento.Value).RealValue : ((RealValueEventArgs)this.GenericFunction.InitValue).RealValue;
            double scaledGlideStartValue;
            double scaledGlideEndValue;
            // Only the interpolation endpoints are clamped, keeping intermediate steps in the
            // scaled range, while GlideEndValue keeps the unclamped target.
            this.GetGlideInitialAndFinalValues(glideStartValue, glideEndValue, out scaledGlideStartValue, out scaledGlideEndValue);
            m_glideData = new GlideData() 
                               { 
                                   GlideInitialScaledValue = scaledGlideStartValue, 
                                   GlideFinalScaledValue = scaledGlideEndValue, 
                                   GlideEndValue = glideEndValue 
                               };

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe(string.Format("ScalableRealSnapshotStorageGenericStorage: CurValue {0} MinScaled {1} MaxScaled {2} GlideStart {3} GlideEnd {4} GlideInitial {5} GlideFinal {6}",
                    ((RealValueEventArgs)this.GetUngroupedValueToUse()).RealValue,
                    genericFunction.MinScaledValue,
                    genericFunction.MaxScaledValue,
                    glideStartValue,
                    glideEndValue,
                    scaledGlideStartValue,
                    scaledGlideEndValue));
            }

            // Without filter args the function's own regularity and regular register the fade;
            // with them the filter's values are used instead.
            if (filterArgs == null)
                crossfadeCollection.Add(this.GenericFunction.GenericAssignerFunction.Regularity, this.GenericFunction.GenericAssignerFunction.Regular, m_autoSection, this, TransitionStyle.PercentageFade);
            else
                crossfadeCollection.Add(filterArgs.Regularity, filterArgs.Regular, m_autoSection, this, TransitionStyle.PercentageFade);
        }

        /// <summary>
        /// Clamps each value independently into MinScaledValue..MaxScaledValue; e.g. with range
        /// 0..10, start -3 and end 12 yield 0 and 10, and in-range values pass through.
        /// </summary>
        public void GetGlideInitialAndFinalValues(double startValue,
                                          double endValue,
                                          out double glideInitialValue,
                                          out double glideFinalValue)
        {
            var genericFunction = this.GenericFunction as RealGenericFunction;
            glideInitialValue = startValue;
            glideFinalValue = endValue;

            if (glideInitialValue < genericFunction.MinScaledValue)
                glideInitialValue = genericFunction.MinScaledValue;
            else if (glideInitialValue > genericFunction.MaxScaledValue)
                glideInitialValue = genericFunction.MaxScaledValue;

            if (glideFinalValue < genericFunction.MinScaledValue)
                glideFinalValue = genericFunction.MinScaledValue;
            else if (glideFinalValue > genericFunction.MaxScaledValue)
                glideFinalValue = genericFunction.MaxScaledValue;
        }
    }
}
