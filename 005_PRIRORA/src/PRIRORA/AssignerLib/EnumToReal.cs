using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Takes a list of TEnum values and maps them to a RealFunction.
    /// </summary>
    /// <typeparam name="TEnum">The enumeration to convert to a real value.</typeparam>
    public class EnumToReal<TEnum>
        where TEnum : struct
    {
        private readonly EnumControl<TEnum> Control;
        private readonly EnumRealFunction<TEnum> RealFunction;

        // Used for getting and setting the list of enums with type TEnum
        private readonly object mDisposeLock = new object();

        /// <summary>
        /// The minimum number of steps in the enum list, if any.
        /// </summary>
        private readonly int? mMinNumSteps;

        /// <summary>
        /// The list of valid enum values.
        /// </summary>
        private List<TEnum> mEnumList;

        /// <summary>
        /// The enum list range (0 - range).  Typically n-1 where n is the number of enum values.
        /// </summary>
        private double mEnumRange;

        // Used to request enum values. This is declared in this class with a nullable type so we can
        // effectively initial it to Null!
        private TEnum? mNextEnumToSet;

        private readonly double mMinReal = 0d;

        public EnumToReal(string enumFunctionName, AssignerRegularity enumFunctionRegularity, int enumFunctionRegular, int enumFunctionIndex, 
            string realFunctionName, AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.This, int? minNumSteps = null)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), realFunctionName, enumFunctionLocation, minNumSteps) 
        {}

        public EnumToReal(FunctionId enumFunctionId, string realFunctionName, AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.This, int? minNumSteps = null)
        {
            mMinNumSteps = minNumSteps;
            mEnumList = new List<TEnum>();
            // Sets mEnumRange to 1 for the empty list, so the range is valid before any
            // PrepareData arrives.
            CopyOptions();

            string assignerControlName = realFunctionName + ".EnumToRealCtrl";

            // Create our AssignerControl and AssignerFunction.
            Control = new EnumControl<TEnum>(assignerControlName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this);
            // The real function starts with a placeholder legend until the first value arrives.
            RealFunction = new EnumRealFunction<TEnum>(realFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this, InitialLegends);

            // Create a connection to an enum and real function via VirtualProcessor.
            Assigner.TheAssigner.AssignById(Control, enumFunctionId, enumFunctionLocation);
        }

        /// <summary>
        /// Shown until the first enum value is reported.
        /// </summary>
        private static readonly string[] InitialLegends = { "----" };

        public AssignerFunction RealAssignerFunction { get { return RealFunction; } }

        private void EnumValueChanged(TEnum value)
        {
            // See if we can find a matching real value for the enum value given.
            double? realValue = FindRealValue(value);

            // If we didn't find a match, post an error to the trace
            if (realValue == null)
            {
                EnumToRealLogging.Trace.TraceEvent(TraceEventType.Error, "EnumValueChanged: Failed to find real value for enum entry {0}", value);
                // Always set a real value since we can't skip sending one
                realValue = 0;
            }

            // Bypass setting the legend, since the real function will tell us our own legend back again!
            RealFunction.SetRealAndEnumValue(realValue.Value, value);

            // Clear our pending enum value if it doesn't match!
            if (mNextEnumToSet != null && !mNextEnumToSet.Value.Equals(value))
                mNextEnumToSet = null;
        }

        private void RealValueChanged(double realValue, short originatingSurfaceId)
        {
            TEnum? enumValue = FindEnumValue(realValue);
            if (enumValue != null)
            {
                // Only send the EnumValueChanged if we need to.
                if (!enumValue.Equals(mNextEnumToSet))
                {
                    Control.SetEnumValue(enumValue.Value, originatingSurfaceId);
                    EnumToRealLogging.Trace.TraceEvent(TraceEventType.Verbose, "Setting Enum {0} for real value {1}", enumValue, realValue);
                    mNextEnumToSet = enumValue;
                }
                else
                {
                    EnumToRealLogging.Trace.TraceEvent(TraceEventType.Verbose, "Not sending Enum {0} for real value {1} as it's already been sent.", enumValue, realValue);
                }
            }
        }

        /// <summary>
        /// Called from EnumControl when it receives a PrepareData.
        /// </summary>
        /// <param name="prepareDataArg">Should be an EnumPrepareEventArgs object.</param>
        private void PrepareDataReceived(PrepareEventArgs prepareDataArg)
        {
            // Check if a new list of values were provided.
            List<TEnum> newEnumList;
            if (prepareDataArg is EnumPrepareEventArgs<TEnum>)
            {
                var prepareData = prepareDataArg as EnumPrepareEventArgs<TEnum>;

                // A null ValidEnumEntries means every declared value of TEnum is valid, in
                // declaration order. ToList copies the entries so later changes to the caller's
                // sequence are not seen here.
                newEnumList = prepareData.ValidEnumEntries?.ToList() ??
                              (from object enumName in Enum.GetValues(typeof(TEnum)) select (TEnum)enumName).ToList();

                // To support older BINARY devices with lists of only two items, we ensure a minimum size
                if (newEnumList.Count > 1)
                {
                    // Padding applies only to lists of two or more. An empty or single-entry list
                    // is left as is.
                    if (mMinNumSteps != null && newEnumList.Count < mMinNumSteps.Value)
                    {
                        // Repeats the last entry until the list reaches mMinNumSteps. With [A, B]
                        // and a minimum of 4 the list becomes [A, B, B, B], giving a range of 3
                        // and more travel on the fader.
                        while (newEnumList.Count < mMinNumSteps)
                            newEnumList.Add(newEnumList[newEnumList.Count - 1]);
                    }
                }
            }
            else
            {
                // If we get and EventArg that is ONLY a PrepareEventArg, then assume it is a touch device and don't even bother showing a warning!
                if (!(prepareDataArg.GetType() == typeof(PrepareEventArgs) && prepareDataArg.OutputValid == OutputValidity.Disabled))
                    EnumToRealLogging.Trace.TraceEvent(TraceEventType.Error, "Received unsupported PrepareData {0}", prepareDataArg);
                newEnumList = new List<TEnum>();
            }

            // The list and its range are swapped together under the lock, so FindEnumValue,
            // FindRealValue and CollatePrepareData never see a new list with an old range.
            lock (mDisposeLock)
            {
                mEnumList = newEnumList;
                CopyOptions();
            }

            // Called outside the lock with the final count, so validity is disabled when the list
            // is empty.
            RealFunction.PassOnPrepareData(prepareDataArg, newEnumList.Count);
        }

        private void CopyOptions()
        {
            int enumCount = mEnumList.Count;

            // Never below 1, so an empty or single-entry list still gives a non-zero travel of
            // 0..1. With 3 values the range is 2.
            mEnumRange = Math.Max(enumCount - 1, 1);
        }

        private TEnum? FindEnumValue(double realValue)
        {
            TEnum? returnValue;

            lock (mDisposeLock)
            {
                // Handle when there is only one option in val.
                if (mEnumList.Count == 1)
                {
                    returnValue = mEnumList[0];
                }
                else
                {
                    realValue = RangeLimitHelper.RangeLimit(realValue, mMinReal, mEnumRange);

                    // The enum list values must map to whole-numbers. However, the number of discrete values creates multiple division within the range.
                    int newIndex = Convert.ToInt32(Math.Round(realValue));
                    // A value past the last index yields null and the caller sends nothing.
                    if (newIndex >= mEnumList.Count)
                        returnValue = null;
                    else
                        returnValue = mEnumList[newIndex];
                }
            }
            return returnValue;
        }

        private double? FindRealValue(TEnum value)
        {
            double? returnValue;
            lock (mDisposeLock)
            {
                // FindIndex returns the first match. After padding, [A, B, B, B] maps B to 1,
                // never to 2 or 3, so the duplicates are reachable only from the knob side.
                int enumNum = mEnumList.FindIndex(delegate (TEnum enumValue) { return enumValue.Equals(value); });
                if (enumNum == -1)
                {
                    returnValue = null;
                }
                else
                {
                    // Index spread evenly over 0..mEnumRange. With 5 values the range is 4, so
                    // index 2 gives 0 + 2/4 * 4 = 2 and each value lands on its own index.
                    returnValue = mMinReal + (enumNum / mEnumRange * (mEnumRange - mMinReal));
                }
            }
            return returnValue;
        }

        protected class EnumControl<TConEnum> : AssignerControl
            where TConEnum : struct
        {
            private readonly EnumToReal<TConEnum> mParent;
            public EnumControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, EnumToReal<TConEnum> adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex) { mParent = adaptor; }

            public override void Display(ValueEventArgs e)
            {
                var valueEventArgs = e as EnumValueEventArgs<TConEnum>;
                if (valueEventArgs == null)
                {
                    EnumToRealLogging.Trace.TraceEvent(TraceEventType.Error, 0, "EnumToReal.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(EnumValueEventArgs<TConEnum>));
                    return;
                }

                mParent.EnumValueChanged(valueEventArgs.EnumValue);
            }
            public override void Prepare(PrepareEventArgs e)
            {
                mParent.PrepareDataReceived(e);
            }

            public void SetEnumValue(TConEnum newValue, short originatingSurfaceId)
            {
                Send(new EnumValueEventArgs<TConEnum>(newValue, originatingSurfaceId));
            }

            public void ForwardUnhandledEventArgs(ValueEventArgs e)
            {
                Send(e);
            }
        }

        protected class EnumRealFunction<TFuncEnum> : AssignerFunction
            where TFuncEnum : struct
        {
            private readonly EnumToReal<TFuncEnum> mParent;
            public EnumRealFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, EnumToReal<TFuncEnum> adaptor, string[] initialLegends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                    DisplayAs.Arbitrary, null, InputValidity.Disabled, OutputValidity.Disabled, DisplayUnits.ShowValue, LedColourType.None, true)
            {
                mParent = adaptor;
                AddLegends(initialLegends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                var valueEvent = e as RealValueEventArgs;
                if (valueEvent == null)
                {
                    // Reset and touch events have no real value; they go straight to the enum side
                    // unchanged.
                    if (e is ResetValueEventArgs || e is TouchValueEventArgs)
                    {
                        mParent.Control.ForwardUnhandledEventArgs(e);
                        return;
                    }

                    EnumToRealLogging.Trace.TraceEvent(TraceEventType.Error, 0, "EnumToReal.Function.Input() called, but value isn't an expected type: {0}", e);
                    return;
                }
                var surfaceId = valueEvent.SurfaceId;
                mParent.RealValueChanged(valueEvent.RealValue, surfaceId);
            }

            public void SetRealAndEnumValue(double realValue, TFuncEnum enumValue)
            {
                // The legend is the enum's description text. Empty when TEnum is not an enum type.
                SendToDisplays(new CustomStringRealValueEventArgs(realValue, ((object)enumValue as Enum)?.ToDescription() ?? string.Empty));
            }

            public void PassOnPrepareData(PrepareEventArgs enumFunctionPrepareArgs, int numEnumValues)
            {
                // Only keep the InputValid and OutputValid when there are enum values!
                bool inputValid = enumFunctionPrepareArgs.InputValid == InputValidity.ValueCompulsory && numEnumValues > 0;
                bool outputValidity = enumFunctionPrepareArgs.OutputValid == OutputValidity.ValueAndLegendCompulsory && numEnumValues > 0;

                SetInputValidity(inputValid ? InputValidity.ValueCompulsory : InputValidity.Disabled, false);
                SetOutputValidity(outputValidity ? OutputValidity.ValueAndLegendCompulsory : OutputValidity.Disabled, false);

                // Pass the data onto AssignerFunction
                HelperFunctions.PassOnPrepareData(enumFunctionPrepareArgs, this, true, true, false, false);
            }

            protected override void CollatePrepareData()
            {
                var prepareData = PrepareData as RealPrepareEventArgs;
                if (prepareData == null)
                {
                    // Created on first use so the limits can be set even before any real prepare
                    // data exists.
                    prepareData = new RealPrepareEventArgs();
                    PrepareData = prepareData;
                }
                lock (mParent.mDisposeLock)
                {
                    // Force our min max to 0 to our number of values minus 1
                    prepareData.TravelMin = prepareData.ScaledMin = mParent.mMinReal;
                    prepareData.TravelMax = prepareData.ScaledMax = mParent.mEnumRange;
                }
                base.CollatePrepareData();
            }
        }
    }
}
