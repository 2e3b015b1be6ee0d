/*
 * Accepts a linked function-id value as an assignment and displays it as a function id with no
 * units. AssignerAction checks the incoming value's type. It traces an error and throws
 * ArgumentOutOfRangeException when the value is not a FunctionIdValueEventArgs, and it never sets
 * ignoreAction to true.
 */
using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    public class FunctionIdGenericAssignerFunction : GenericAssignerFunction
    {
        public FunctionIdGenericAssignerFunction(FunctionId functionId, string[] legends, FunctionIdGenericFunction genFunc)
            : base(functionId,     DisplayAs.FunctionId, legends, genFunc, DisplayUnits.None)
        {
        }

        public FunctionIdGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, FunctionIdGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc) { }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("FunctionIdGenericAssignerFunction");

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            FunctionIdValueEventArgs linkedHashedValue = linkedRawInputVal as FunctionIdValueEventArgs;
            if (linkedHashedValue == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, String.Format("linkedRawInputVal is not an FunctionIdValueEventArgs, it is {0}", linkedRawInputVal.GetType()));
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a FunctionIdValueEventArgs");
            }

            // Returns the incoming object itself rather than a new instance, so the assigned value
            // and the linked input are one object.
            return linkedHashedValue;
        }
    }
}
