using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

/// <summary>
/// A global "ZeroIntList" function whose display stays at its initial empty integer list, because
/// Input ignores every value.
/// </summary>
public class ZeroIntListFunction : AssignerFunction
{
    public ZeroIntListFunction()
        : base("ZeroIntList", AssignerRegularity.Global, 0, 0, DisplayAs.ListInt, new IntListValueEventArgs(new List<int>()), InputValidity.NotUsed, OutputValidity.LatchOnly, DisplayUnits.Discrete)
    {
    }

    protected override void Input(ValueEventArgs e)
    {

    }
}
