using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// An assigner function whose value only goes out to the displays: it takes no input, and
    /// whatever a control sends it is dropped.
    /// </summary>
    public abstract class OutputOnlyAssignerFunction : AssignerFunction
    {
        protected OutputOnlyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                             DisplayAs displayAs, ValueEventArgs initialValue)
            : base(name, regularity, regular, index, displayAs, initialValue, InputValidity.NotApplicable)
        {
        }

        protected OutputOnlyAssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue)
            : base(functionId, displayAs, initialValue, InputValidity.NotApplicable)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
