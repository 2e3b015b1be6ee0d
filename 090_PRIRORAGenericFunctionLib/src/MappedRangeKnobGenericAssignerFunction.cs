/*
 * Adds a mapping between function values and display values to the knob assigner, as one linear
 * segment or as two segments joined at a mid point. Incoming linked values are converted from
 * display to function units before the base class clamps them. Outputs, linked input values and
 * the travel and scaled bounds in the prepare data are converted from function to display units
 * after the base class has built them. The three map points and the direction flag are fixed at
 * construction, and every conversion goes through MapLinear.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A KnobGenericAssignerFunction, but whose function values are maps of display values. Can handle up to three mapped points,
    /// and scales in two linear ranges - if no midMapPoint is specified in the constructor, only a single linear range is
    /// possible for output.
    /// </summary>
    public class MappedRangeKnobGenericAssignerFunction : KnobGenericAssignerFunction
    {
        public MappedRangeKnobGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
            string[] legends, RealGenericFunction genFunc, MappedValue funcMinMapPoint, MappedValue funcMaxMapPoint, MappedValue funcMidMapPoint = null,
            bool inverted = DefaultInverted, ScaleType scale = DefaultScaleType, double accelerateBelow = double.NaN, double accelerateAbove = double.NaN,
            double travelMultiplier = DefaultTravelMultiplier, DisplayUnits displayUnits = GenericFunction.DefaultDisplayUnits, LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour, bool infiniteRotation = DefaultInfiniteRotation)
            : this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, funcMinMapPoint, funcMaxMapPoint, funcMidMapPoint,
            inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation)
        {
        }

        /// <summary>
        /// Always passes false for top-down vertical travel. The asserts require the mid point, if
        /// given, to lie between min and max on both axes, with the display axis allowed to run in
        /// either direction. They also require all values to differ on each axis.
        /// </summary>
        public MappedRangeKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends,
            RealGenericFunction genFunc, MappedValue funcMinMapPoint, MappedValue funcMaxMapPoint, MappedValue funcMidMapPoint = null, bool inverted = DefaultInverted,
            ScaleType scale = DefaultScaleType, double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, double travelMultiplier = DefaultTravelMultiplier,
            DisplayUnits displayUnits = GenericFunction.DefaultDisplayUnits, LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour,
            bool infiniteRotation = DefaultInfiniteRotation)
            : base(functionId, displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits,
            linkingBehaviour, infiniteRotation, false)
        {
            PriroraAssert.Assert(funcMidMapPoint == null ||
                ((funcMinMapPoint.FuncVal <= funcMidMapPoint.FuncVal && funcMidMapPoint.FuncVal <= funcMaxMapPoint.FuncVal)),
                "The mid function value must be between the min and max function values");

            PriroraAssert.Assert(funcMidMapPoint == null || (funcMinMapPoint.DispVal <= funcMidMapPoint.DispVal && funcMidMapPoint.DispVal <= funcMaxMapPoint.DispVal) ||
                (funcMaxMapPoint.DispVal <= funcMidMapPoint.DispVal && funcMidMapPoint.DispVal <= funcMinMapPoint.DispVal),
                "Bad mapped value range - the mapped mid value must be between the mapped min and mapped max");

            //Check for duplicates in the mapped ranges (that would cause a divide by zero in the conversions).
            PriroraAssert.Assert(!funcMinMapPoint.FuncVal.Equals(funcMaxMapPoint.FuncVal) && !funcMinMapPoint.DispVal.Equals(funcMaxMapPoint.DispVal) &&
                (funcMidMapPoint == null || (!funcMinMapPoint.FuncVal.Equals(funcMidMapPoint.FuncVal) && !funcMidMapPoint.FuncVal.Equals(funcMaxMapPoint.FuncVal) &&
                !funcMinMapPoint.DispVal.Equals(funcMidMapPoint.DispVal) && !funcMidMapPoint.DispVal.Equals(funcMaxMapPoint.DispVal))),
                "Function and display values should be unique (or else we'll get a divide by zero trying to convert them)");

            _funcMinMapPoint = funcMinMapPoint;
            _funcMaxMapPoint = funcMaxMapPoint;
            _funcMidMapPoint = funcMidMapPoint;
            // True when the display value falls as the function value rises. For example, min (0,
            // 100) and max (10, 0) give true. DisplayToFunc and CollatePrepareData use this flag
            // to pick segments and order bounds.
            _funcVsDisplayAscending = _funcMaxMapPoint.DispVal < _funcMinMapPoint.DispVal;      //Between func and display, stick with the display value to determine dir test
        }
        #region Private fields

        private readonly MappedValue _funcMinMapPoint;
        private readonly MappedValue _funcMaxMapPoint;
        private readonly MappedValue _funcMidMapPoint;
        private readonly bool _funcVsDisplayAscending;

        #endregion

        #region Private methods

        /// <summary>
        /// Linear interpolation through (fromMin, toMin) and (fromMax, toMax); inputs outside that
        /// span are extrapolated. Example: srcVal 5 with from 0..10 and to 10..20 gives 10 + 10 * 5
        /// / 10 = 15. Equal fromMin and fromMax divide by zero, which the constructor's uniqueness
        /// assert rules out.
        /// </summary>
        private double MapLinear(double srcVal, double fromMin, double toMin, double fromMax, double toMax)
        {
            double value = toMin + (toMax - toMin) * 
                    (srcVal - fromMin) / (fromMax - fromMin);

            return value;
        }

        /// <summary>
        /// With min (0, 0), mid (5, 50) and max (10, 60), a function value of 7.5 is at or above
        /// the mid FuncVal, so it uses the mid-max segment: 50 + 10 * 2.5 / 5 = 55.
        /// </summary>
        private double FuncToDisplay(double srcVal)
        {
            if (_funcMidMapPoint == null)
            {
                return MapLinear(srcVal, _funcMinMapPoint.FuncVal, _funcMinMapPoint.DispVal,
                    _funcMaxMapPoint.FuncVal, _funcMaxMapPoint.DispVal);
            }

            //Piece-wise in two sections: Either between min and mid values, or between mid and max values, whichever is appropriate.

            if (srcVal < _funcMidMapPoint.FuncVal)
            {
                return MapLinear(srcVal, _funcMinMapPoint.FuncVal, _funcMinMapPoint.DispVal,
                    _funcMidMapPoint.FuncVal, _funcMidMapPoint.DispVal);
            }
            else
            {
                return MapLinear(srcVal, _funcMidMapPoint.FuncVal, _funcMidMapPoint.DispVal,
                    _funcMaxMapPoint.FuncVal, _funcMaxMapPoint.DispVal);
            }
        }

        /// <summary>
        /// The segment is chosen on the display axis, so the test depends on the display direction.
        /// When display falls as function rises, display values at or above the mid DispVal are on
        /// the min-mid side. Otherwise display values below the mid DispVal are on that side.
        /// </summary>
        private double DisplayToFunc(double srcVal)
        {
            if (_funcMidMapPoint == null)
            {
                return MapLinear(srcVal, _funcMinMapPoint.DispVal, _funcMinMapPoint.FuncVal,
                    _funcMaxMapPoint.DispVal, _funcMaxMapPoint.FuncVal);
            }

            //Piece-wise in two sections: Either between min and mid values, or between mid and max values, whichever is appropriate.

            if (_funcVsDisplayAscending ? 
                (srcVal >= _funcMidMapPoint.DispVal) : (srcVal < _funcMidMapPoint.DispVal))
            {
                return MapLinear(srcVal, _funcMinMapPoint.DispVal, _funcMinMapPoint.FuncVal,
                    _funcMidMapPoint.DispVal, _funcMidMapPoint.FuncVal);
            }
            else
            {
                return MapLinear(srcVal, _funcMidMapPoint.DispVal, _funcMidMapPoint.FuncVal,
                    _funcMaxMapPoint.DispVal, _funcMaxMapPoint.FuncVal);
            }
        }

        #endregion

        /// <summary>
        /// Only real values are converted. Any other type goes to the base class unchanged, and the
        /// base class then throws for it.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            RealValueEventArgs linkedRawAsReal = linkedRawInputVal as RealValueEventArgs;

            if (linkedRawAsReal != null)
            {
                linkedRawInputVal = new RealValueEventArgs(DisplayToFunc(linkedRawAsReal.RealValue)); //Convert display value into function value
            }

            return base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
        }

        /// <summary>
        /// Both parts of a DisplayRealValueEventArgs are converted, the value and the effective
        /// value. Any other real value is converted as one number. Non-real results pass through
        /// unchanged.
        /// </summary>
        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal,
            ValueEventArgs currentVal)
        {
            ValueEventArgs convertedRaw = base.ConvertToOutput(currentDisplayVal, currentUngroupedVal, currentVal);

            RealValueEventArgs convertedRawAsReal = convertedRaw as RealValueEventArgs;
            if (convertedRawAsReal != null)
            {
                //Convert 'raw' (ie. From groupedMin-groupedMax) value back to display value.
                DisplayRealValueEventArgs asDisplayReal = convertedRawAsReal as DisplayRealValueEventArgs;
                if (asDisplayReal != null)
                {
                    convertedRaw = new DisplayRealValueEventArgs(FuncToDisplay(asDisplayReal.RealValue), FuncToDisplay(asDisplayReal.EffectiveValue)); //Convert function values into display values
                }
                else
                {
                    convertedRaw = new RealValueEventArgs(FuncToDisplay(convertedRawAsReal.RealValue)); //Convert function value into display value
                }
            }

            return convertedRaw;
        }

        /// <summary>
        /// The value produced by the base class is mapped from function units to display units
        /// before it is returned.
        /// </summary>
        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            ValueEventArgs linkedInputValue = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue,
                inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);

            RealValueEventArgs linkedInputCast = linkedInputValue as RealValueEventArgs;
            if (linkedInputCast != null)
            {
                linkedInputValue = new RealValueEventArgs(FuncToDisplay(linkedInputCast.RealValue));
            }

            return linkedInputValue;
        }

        /// <summary>
        /// Runs after the base class so that the bounds are already in function units before
        /// conversion. When display falls as function rises, the min and max inputs are swapped.
        /// Example: with min (0, 100), max (10, 0) and TravelMin 0, TravelMax 10, TravelMin becomes
        /// FuncToDisplay(10) = 0 and TravelMax becomes FuncToDisplay(0) = 100.
        /// </summary>
        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            
            RealPrepareEventArgs setupData = PrepareData as RealPrepareEventArgs;
            if (setupData != null)
            {
                //Convert grouped min and max values into display values first...
                double minGrouped = FuncToDisplay(_funcVsDisplayAscending? setupData.TravelMax : setupData.TravelMin);
                double maxGrouped = FuncToDisplay(_funcVsDisplayAscending ? setupData.TravelMin : setupData.TravelMax);

                double minScaled = FuncToDisplay(_funcVsDisplayAscending ? setupData.ScaledMax : setupData.ScaledMin);
                double maxScaled = FuncToDisplay(_funcVsDisplayAscending ? setupData.ScaledMin : setupData.ScaledMax);

                setupData.TravelMin = minGrouped;
                setupData.TravelMax = maxGrouped;
                setupData.ScaledMin = minScaled;
                setupData.ScaledMax = maxScaled;
            }
        }

        #region Classes

        /// <summary>
        /// One map point: a function value and the display value it corresponds to. It is immutable
        /// once created.
        /// </summary>
        public class MappedValue
        {
            public MappedValue(double funcVal, double dispVal)
            {
                _funcVal = funcVal;
                _dispVal = dispVal;
            }

            public double FuncVal { get { return _funcVal; } }

            public double DispVal { get { return _dispVal; } }

            private readonly double _funcVal;
            private readonly double _dispVal;
        }
        #endregion
    }}
