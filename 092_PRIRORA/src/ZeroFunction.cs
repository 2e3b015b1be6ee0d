/*
 * A global "Zero" function whose display stays at its initial integer 0, since Input does nothing.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

public class ZeroFunction : AssignerFunction
{
    public ZeroFunction()
        : base("Zero", AssignerRegularity.Global, 0, 0, DisplayAs.Analogue, new IntValueEventArgs(0), InputValidity.NotUsed, OutputValidity.LatchOnly, DisplayUnits.Discrete)
    {
    }

    protected override void Input(ValueEventArgs e)
    {

    }
}
