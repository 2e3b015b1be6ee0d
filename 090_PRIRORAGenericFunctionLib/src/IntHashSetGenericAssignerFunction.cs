/*
 * Accepts a linked integer hash-set value as an assignment, displayed as Vs5 with no units. When
 * the input has the wrong type, AssignerAction logs the mismatch and the current stack trace, then
 * throws ArgumentOutOfRangeException. It never sets ignoreAction to true.
 */
using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    public class IntHashSetGenericAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// DisplayAs.Vs5 is fixed here, so callers cannot choose another display mode, unlike the
        /// enum assigner's optional displayAs.
        /// </summary>
        public IntHashSetGenericAssignerFunction(FunctionId functionId, string[] legends, IntHashSetGenericFunction genFunc)
            : base(functionId, DisplayAs.Vs5, legends, genFunc, DisplayUnits.None)
        {
        }

        public IntHashSetGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, IntHashSetGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc) { }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("IntHashSetGenericAssignerFunction");

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            IntHashSetValueEventArgs linkedHashedValue = linkedRawInputVal as IntHashSetValueEventArgs;
            if (linkedHashedValue == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"linkedRawInputVal is not an IntHashSetValueEventArgs, it is {linkedRawInputVal.GetType()}");
                traceSource.TraceEvent(TraceEventType.Error, 0, $"StackTrace:\n{Environment.StackTrace}");
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not an IntHashSetValueEventArgs");
            }

            // Wraps the linked IntHashSetValue in a new args object instead of handing back the
            // incoming one, unlike the function-id assigner, which returns the same instance.
            IntHashSetValueEventArgs assignmentVal = new IntHashSetValueEventArgs(linkedHashedValue.IntHashSetValue);
            return assignmentVal;
        }
    }
}
