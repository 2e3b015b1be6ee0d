/*
 * Passes a linked enum value through as the assignment for any TEnum and supplies the valid enum
 * entries to the prepare data. AssignerAction checks the incoming type and logs any mismatch
 * together with the current stack trace before throwing. On a match it copies the enum value into
 * a new args object. CollatePrepareData takes ValidEntries from the EnumGenericFunction<TEnum>
 * given to the constructor, then runs the base collation.
 */
using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace GenericFunction
{
    /// <summary>
    /// Kept outside the generic class so that every closed EnumGenericAssignerFunction&lt;TEnum&gt;
    /// shares one trace source; a static field inside the generic class would exist once per TEnum.
    /// </summary>
    static class EnumAssignerTrace
    {
        public static SeverityTraceSource traceSource = new SeverityTraceSource("EnumGenericAssignerFunction");
    }
}

namespace PRIRORA.GenericFunctionLib
{
    public class EnumGenericAssignerFunction<TEnum> : GenericAssignerFunction where TEnum : struct
    {
        public EnumGenericAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.NumBox5)
            : base(functionId, displayAs, legends, genFunc, DisplayUnits.None)
        {
        }

        public EnumGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.NumBox5)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs) { }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            EnumValueEventArgs <TEnum> linkedEnumValue = linkedRawInputVal as EnumValueEventArgs <TEnum>;
            if (linkedEnumValue == null)
            {
                // The global:: prefix is needed because inside this class the name GenericFunction
                // binds to the inherited GenericFunction member, not to this namespace.
                global::GenericFunction.EnumAssignerTrace.traceSource.TraceEvent(TraceEventType.Error, 0, $"linkedRawInputVal is not an EnumValueEventArgs, it is {linkedRawInputVal.GetType()}, TEnum is {typeof(TEnum)}");
                global::GenericFunction.EnumAssignerTrace.traceSource.TraceEvent(TraceEventType.Error, 0, $"StackTrace:\n{Environment.StackTrace}");
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not an EnumValueEventArgs");
            }

            // Builds a new args object from the enum value instead of returning the incoming one.
            EnumValueEventArgs<TEnum> assignmentVal = new EnumValueEventArgs<TEnum>(linkedEnumValue.EnumValue);
            return assignmentVal;
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = new EnumPrepareEventArgs<TEnum>();
            }
            EnumPrepareEventArgs<TEnum> enumPrepareData = PrepareData as EnumPrepareEventArgs<TEnum>;

            EnumGenericFunction<TEnum> enumGenericFunction = GenericFunction as EnumGenericFunction<TEnum>;
            // The cast relies on the constructor having received an EnumGenericFunction<TEnum> as
            // genFunc.
            enumPrepareData.ValidEnumEntries = enumGenericFunction.ValidEntries;
            base.CollatePrepareData();
        }
        
    }
}
