/*
 * Implements a knob assigner over a real-valued generic function. GetLinkedInputValue turns a
 * change on a linked input function into a new value for this function, either by adding the
 * input's change or by scaling by its ratio, and can wrap that value around the grouped range.
 * AssignerAction clamps an incoming linked raw value to the grouped min and max.
 * CollatePrepareData copies the range and the knob's travel options into the prepare data. Knob
 * options are kept in a KnobSettings object, which knobs with simple options share through a
 * static cache guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Maths;

namespace PRIRORA.GenericFunctionLib
{
    public class KnobGenericAssignerFunction : GenericAssignerFunction
    {
        #region Static Fields

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("KnobGenericAssignerFunction");
        /// <summary>
        /// Maps a (travel multiplier, scale, linking behaviour) key to a single shared
        /// KnobSettings. Entries are added but never removed in this class, and every access is
        /// made while holding cacheLock.
        /// </summary>
        private static readonly Dictionary<KnobSettingsKey, KnobSettings> sharedSettingsCache = new Dictionary<KnobSettingsKey, KnobSettings>();

        /// <summary>
        /// Either private to this knob or a shared instance taken from sharedSettingsCache. A
        /// shared instance must not be changed in place, so the TravelMultiplier setter copies it
        /// first.
        /// </summary>
        private KnobSettings settings;
        /// <summary>
        /// Guards the cache's lookup-then-add and the setter's check-then-write on settings, so
        /// each runs as one step across threads.
        /// </summary>
        private static readonly object cacheLock = new object();
        #endregion

        //Function construction defaults.
        protected const bool DefaultInverted = false;
        protected const double DefaultTravelMultiplier = 1.0;
        protected const ScaleType DefaultScaleType = ScaleType.Linear;
        protected const LinkBehaviour DefaultLinkingBehaviour = LinkBehaviour.Auto;
        protected const bool DefaultInfiniteRotation = false;
        protected const bool DefaultTopDownVerticalTravel = false;

        #region Constructors

        public KnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends,
            RealGenericFunction genFunc, bool inverted = DefaultInverted, ScaleType scale = DefaultScaleType,
            double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, double travelMultiplier = DefaultTravelMultiplier,
            DisplayUnits displayUnits = GenericFunction.DefaultDisplayUnits, LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour,
            bool infiniteRotation = DefaultInfiniteRotation, bool topDownVerticalTravel = DefaultTopDownVerticalTravel)
            : base(functionId, displayAs, legends, genFunc, displayUnits)
        {
            // Settings can only be shared when every option outside the cache key is at its
            // default: not inverted, both acceleration thresholds NaN, no infinite rotation and no
            // top-down travel. Otherwise this knob gets its own KnobSettings.
            if (!inverted &&
                Double.IsNaN(accelerateBelow) &&
                Double.IsNaN(accelerateAbove) &&
                infiniteRotation == false &&
                topDownVerticalTravel == false)
            {
                settings = GetSharedSettings(travelMultiplier, scale, linkingBehaviour);
            }
            else
            {
                settings = new KnobSettings(inverted, accelerateBelow, accelerateAbove, travelMultiplier, scale,
                    linkingBehaviour, infiniteRotation, topDownVerticalTravel);
            }
        }

        /// <summary>
        /// Builds the FunctionId from its parts and passes every other argument to the main
        /// constructor unchanged.
        /// </summary>
        public KnobGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
            string[] legends, RealGenericFunction genFunc, bool inverted = DefaultInverted, ScaleType scale = DefaultScaleType,
            double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, double travelMultiplier = DefaultTravelMultiplier,
            DisplayUnits displayUnits = GenericFunction.DefaultDisplayUnits, LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour,
            bool infiniteRotation = DefaultInfiniteRotation, bool topDownVerticalTravel = DefaultTopDownVerticalTravel)
            : this(
                new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, inverted, scale, accelerateBelow,
                accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation, topDownVerticalTravel)
        { }

        #endregion

        #region Properties

        public bool Inverted => settings.Inverted;
        public ScaleType Scale => settings.Scale;
        public LinkBehaviour LinkingBehaviour => settings.LinkingBehaviour;
        public bool InfiniteRotation => settings.InfiniteRotation;
        public bool TopDownVerticalTravel => settings.TopDownVerticalTravel;

        public double AccelerateBelow => settings.AccelerateBelow;

        public double AccelerateAbove => settings.AccelerateAbove;

        public double TravelMultiplier
        {
            get
            {
                return settings.TravelMultiplier;
            }
            set
            {
                // KnobSettings does not override Equals, so Contains matches by reference. It
                // therefore reports whether this knob holds a cached object. Copying before
                // writing keeps other knobs, and later lookups under the same key, on the original
                // multiplier.
                lock (cacheLock)
                {
                    //Only create a new KnobSettings if we're currently using a shared one...
                    if (sharedSettingsCache.Values.Contains(settings))
                    {
                        settings = new KnobSettings(settings);
                    }
                    settings.TravelMultiplier = value;
                }
                // Runs after the lock is released, so the lock is not held during PrepareAgain.
                PrepareAgain();
            }
        }

        #endregion



        #region Private methods

            #region Static cache methods

        /// <summary>
        /// Returns one KnobSettings per key, creating it on first request. For example, two knobs
        /// built with multiplier 1.0, Linear and Auto get the same object. Holding the lock keeps
        /// two threads from both missing and then both calling Add, which would throw on the
        /// duplicate key.
        /// </summary>
        private static KnobSettings GetSharedSettings(double travelMultiplier, ScaleType scale, LinkBehaviour linkingBehaviour)
        {
            KnobSettings sharedSettings;

            lock (cacheLock)
            {
                KnobSettingsKey key = new KnobSettingsKey(travelMultiplier, scale, linkingBehaviour);
                if (sharedSettingsCache.TryGetValue(key, out sharedSettings) == false)
                { //If not found, create and cache...
                    sharedSettings = new KnobSettings(false, double.NaN, double.NaN, travelMultiplier, scale, linkingBehaviour, false, false);
                    sharedSettingsCache.Add(key, sharedSettings);
                }
            }
            return sharedSettings;
        }
        #endregion

        #endregion

        #region Protected methods

        /// <summary>
        /// Clamps the linked raw value to the function's grouped range. For example, with
        /// GroupedMin 0 and GroupedMax 10, an input of 12 becomes 10, -3 becomes 0 and 4 stays 4.
        /// It throws if either the input or the generic function is not real-valued.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            ignoreAction = false;

            RealValueEventArgs preCastVal = linkedRawInputVal as RealValueEventArgs;
            if (preCastVal == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not a RealValueEventArgs");
                traceSource.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), linkedRawInputVal, "linkedRawInputVal is not a RealValueEventArgs");
            }

            RealGenericFunction realGenFunc = GenericFunction as RealGenericFunction;
            if (realGenFunc == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "genericFunc isn't a RealGenericFunction - Not limiting range");
                throw new InvalidOperationException("genericFunc isn't a RealGenericFunction");
            }

            double finalVal;
            // This check must come first because every comparison with NaN is false. Without it,
            // NaN would reach the final branch and be passed on unchanged. Here NaN sets
            // ignoreAction and yields GroupedMin.
            if (Double.IsNaN(preCastVal.RealValue))
            {
                ignoreAction = true;
                finalVal = realGenFunc.GroupedMin;
                PriroraAssert.Assert(false, "KnobGenericAssignerFunction.AssignerAction: linkedRawInputVal contains NaN.");
            }
            else if (preCastVal.RealValue > realGenFunc.GroupedMax)
            {
                finalVal = realGenFunc.GroupedMax;
            }
            else if (preCastVal.RealValue < realGenFunc.GroupedMin)
            {
                finalVal = realGenFunc.GroupedMin;
            }
            else
            {
                finalVal = preCastVal.RealValue;
            }

            return new RealValueEventArgs(finalVal);
        }

        /// <summary>
        /// Combines the display value with the real value of currentVal into a
        /// DisplayRealValueEventArgs. If either value is not a RealValueEventArgs, it logs the
        /// problem and returns currentDisplayVal unchanged.
        /// </summary>
        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal,
            ValueEventArgs currentVal)
        {
            RealValueEventArgs displayVal = currentDisplayVal as RealValueEventArgs;
            RealValueEventArgs ungroupedVal = currentVal as RealValueEventArgs;

            if (displayVal == null || ungroupedVal == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ConvertToOutput called, but value isn't RealValueEventArgs {0} {1}",
                    currentDisplayVal.GetType(), currentVal.GetType());
                return currentDisplayVal;
            }

            return new DisplayRealValueEventArgs(displayVal.RealValue, ungroupedVal.RealValue);
        }

        /// <summary>
        /// Fills the existing RealPrepareEventArgs, or a new one if PrepareData is missing or of
        /// another type, and then lets the base class continue. The direct casts require
        /// GenericFunction to be a RealGenericFunction and throw otherwise.
        /// </summary>
        protected override void CollatePrepareData()
        {
            RealPrepareEventArgs setupData = PrepareData as RealPrepareEventArgs;
            if (setupData == null)
            {
                setupData = new RealPrepareEventArgs();
                PrepareData = setupData;
            }

            setupData.TravelMin = ((RealGenericFunction)GenericFunction).GroupedMin;
            setupData.TravelMax = ((RealGenericFunction)GenericFunction).GroupedMax;
            setupData.TravelMultiplier = TravelMultiplier;
            setupData.TravelInverted = Inverted;
            setupData.MappingScale = Scale;
            setupData.AccelerateBelow = AccelerateBelow;
            setupData.AccelerateAbove = AccelerateAbove;
            setupData.ScaledMin = ((RealGenericFunction)GenericFunction).MinScaledValue;
            setupData.ScaledMax = ((RealGenericFunction)GenericFunction).MaxScaledValue;
            setupData.InfiniteRotation = InfiniteRotation;
            setupData.TopDownVerticalTravel = TopDownVerticalTravel;

            base.CollatePrepareData();
        }

        /// <summary>
        /// In Absolute linking mode the raw input is passed through unchanged. Otherwise the input
        /// function's move from its previous to its new display value is applied to this function's
        /// current display value, using factor or offset linking, and the result is wrapped if
        /// infinite rotation is on.
        /// </summary>
        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            ValueEventArgs linkedInputValue = inputFunctionNewDisplayValue;
            InputRealValueEventArgs rawInputValCast = rawInputValue as InputRealValueEventArgs;
            if (rawInputValCast != null && rawInputValCast.LinkingMode == RealValueLinkingMode.Absolute)
            {
                //We're using some rare behaviour where we want to just take the raw input value in an absolute way - eg. For 'Steps before value' behaviour.
                linkedInputValue = rawInputValue;
            }
            else
            {
                RealValueEventArgs prevInputDisplayCast = inputFunctionPreviousDisplayValue as RealValueEventArgs;
                RealValueEventArgs newInputDisplayCast = inputFunctionNewDisplayValue as RealValueEventArgs;
                RealValueEventArgs currentValue = GenericFunction.CurrentDisplayValue as RealValueEventArgs;

                // On this branch and the next one, linkedInputValue is still the input's new
                // display value, so that value is returned unchanged.
                if (prevInputDisplayCast == null || newInputDisplayCast == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "GetLinkedInputValue called, but value isn't RealValueEventArgs {0} {1}.",
                        inputFunctionPreviousDisplayValue.GetType(), inputFunctionNewDisplayValue.GetType());
                }
                else if (currentValue == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "GetLinkedInputValue called but function's value isn't RealValueEventArgs {0}.",
                        GenericFunction.CurrentDisplayValue.GetType());
                }
                else
                {
                    double linkedDoubleValue;
                    double prevInputDisplay = prevInputDisplayCast.RealValue;
                    double newInputDisplay = newInputDisplayCast.RealValue;
                    double currentDoubleValue = currentValue.RealValue;

                    LinkBehaviour currentLinkingBehaviour = LinkingBehaviour;
                    if (currentLinkingBehaviour == LinkBehaviour.Auto)
                    {
                        //If not explicitly set, figure out the most appropriate (offset or factor) behaviour for the function context.
                        if (GenericFunction.GenericGrouping is FactorRelativeMasterSlaveGenericGrouping)
                        { //Then this is a of a factor-relative type (eg. Trim, or Pitch)...
                            currentLinkingBehaviour = LinkBehaviour.Factor;
                        }
                        else
                        {
                            currentLinkingBehaviour = LinkBehaviour.Offset;
                        }
                    }

                    // Factor example: current 4, previous input 2, new input 3 gives 4 * (3 / 2) =
                    // 6.
                    if (currentLinkingBehaviour == LinkBehaviour.Factor)
                    {
                        PriroraAssert.Assert(prevInputDisplay != 0);
                        // This case is needed because 0/0 would give NaN, and a zero previous value
                        // with a nonzero new value would give an infinite result.
                        if (prevInputDisplay == 0)
                        {
                            //The previous input is at zero, so keep the current value rather than applying a factor.
                            linkedDoubleValue = currentDoubleValue;
                        }
                        else
                        {
                            linkedDoubleValue = currentDoubleValue * (newInputDisplay / prevInputDisplay);
                        }
                    }
                    else
                    {
                        // Offset example: current 4, previous input 2, new input 3 gives 4 + (3 -
                        // 2) = 5.
                        PriroraAssert.Assert(currentLinkingBehaviour == LinkBehaviour.Offset);
                        linkedDoubleValue = currentDoubleValue + (newInputDisplay - prevInputDisplay);
                    }

                    #region Infinite rotation

                    if (InfiniteRotation)
                    {
                        RealGenericFunction asReal = GenericFunction as RealGenericFunction;
                        if (asReal != null)
                        {
                            //Wrap the resulting value around between grouped max and grouped min.
                            double realGroupedMin = asReal.GroupedMin;
                            double realGroupedMax = asReal.GroupedMax;

                            // Values inside the range, including exactly GroupedMin or GroupedMax,
                            // are left as they are. Only values past either end are wrapped.
                            if (linkedDoubleValue < realGroupedMin || linkedDoubleValue > realGroupedMax)
                            {
                                // Example with GroupedMin 0 and GroupedMax 360: a value of 370
                                // gives PositiveMod(370, 360) + 0 = 10.
                                linkedDoubleValue = (ModMathsUtils.PositiveMod(linkedDoubleValue - realGroupedMin, realGroupedMax - realGroupedMin) + realGroupedMin);
                            }
                        }
                    }

                    #endregion

                    linkedInputValue = new RealValueEventArgs(linkedDoubleValue);
                }
            }

            return linkedInputValue;
        }

            #region Private support methods

        /// <summary>
        /// Auto is not kept as the final choice: GetLinkedInputValue resolves it to Factor or
        /// Offset on each call, based on the function's grouping.
        /// </summary>
        public enum LinkBehaviour
        {
            Auto,
            Factor,
            Offset,
            UpdateWhileDragging,
            // Named by 185's Ember+ port knob, whose function has no grouping (NoGenericGrouping), so no link reaches it.
            None,
        }

        /// <summary>
        /// Holds one knob's options. Only the travel multiplier can change after construction; the
        /// other fields are readonly.
        /// </summary>
        private class KnobSettings
        {
            private readonly bool inverted;
            private readonly double accelerateBelow;
            private readonly double accelerateAbove;
            private double travelMultiplier;
            private readonly ScaleType scale;
            private readonly LinkBehaviour linkingBehaviour;
            private readonly bool infiniteRotation;
            private readonly bool topDownVerticalTravel;

            public KnobSettings(bool inverted = DefaultInverted, double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, 
                double travelMultiplier = DefaultTravelMultiplier, ScaleType scale = DefaultScaleType,
                LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour, bool infiniteRotation = DefaultInfiniteRotation, bool topDownVerticalTravel = DefaultTopDownVerticalTravel)
            {
                this.inverted = inverted;
                this.accelerateBelow = accelerateBelow;
                this.accelerateAbove = accelerateAbove;
                this.travelMultiplier = travelMultiplier;
                this.scale = scale;
                this.linkingBehaviour = linkingBehaviour;
                this.infiniteRotation = infiniteRotation;
                this.topDownVerticalTravel = topDownVerticalTravel;
            }

            /// <summary>
            /// Copies every option, so the TravelMultiplier setter can give a knob a private object
            /// to change.
            /// </summary>
            public KnobSettings(KnobSettings other) :
                this(other.Inverted, other.AccelerateBelow, other.AccelerateAbove, 
                other.TravelMultiplier, other.Scale, other.LinkingBehaviour, other.InfiniteRotation, other.TopDownVerticalTravel)
            { }

            public bool Inverted => inverted;
            public double AccelerateBelow => accelerateBelow;
            public double AccelerateAbove => accelerateAbove;
            public double TravelMultiplier { get => travelMultiplier;
                set => travelMultiplier = value; }
            public ScaleType Scale => scale;
            public LinkBehaviour LinkingBehaviour => linkingBehaviour;
            public bool InfiniteRotation => infiniteRotation;
            public bool TopDownVerticalTravel => topDownVerticalTravel;
        }

        /// <summary>
        /// Cache key with value equality over the three options that shared settings may differ in.
        /// </summary>
        private class KnobSettingsKey : IEquatable<KnobSettingsKey>
        {
            private readonly double travelMultiplier;
            private readonly ScaleType scale;
            private readonly LinkBehaviour linkingBehaviour;

            public KnobSettingsKey(double travelMultiplier, ScaleType scale, LinkBehaviour linkingBehaviour)
            {
                this.travelMultiplier = travelMultiplier;
                this.scale = scale;
                this.linkingBehaviour = linkingBehaviour;
            }

            private double TravelMultiplier => travelMultiplier;
            private ScaleType Scale => scale;
            private LinkBehaviour LinkingBehaviour => linkingBehaviour;

            #region Equality

            public bool Equals(KnobSettingsKey other)
            {
                // The doubles are compared exactly with ==, so only identical multipliers match
                // the same cache entry.
                return other != null &&
                    TravelMultiplier == other.TravelMultiplier &&
                    Scale == other.Scale &&
                    LinkingBehaviour == other.LinkingBehaviour;
            }

            public override bool Equals(object other)
            {
                if (other == null)
                {
                    return false;
                }
                return other is KnobSettingsKey && Equals((KnobSettingsKey)other);
            }

            public override int GetHashCode()
            {
                // XOR of the three field hashes. Keys that are equal under Equals always give the
                // same hash, which the Dictionary needs.
                return (TravelMultiplier.GetHashCode() ^ Scale.GetHashCode() ^ LinkingBehaviour.GetHashCode());
            }

            #endregion
        }

            #endregion
        #endregion
    }
}
