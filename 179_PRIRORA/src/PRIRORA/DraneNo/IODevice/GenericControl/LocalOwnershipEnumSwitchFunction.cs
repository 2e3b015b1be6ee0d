using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using System.Collections.Generic;
using DraneNo.IODevice.GenericControl;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
  /// <summary>
  /// Manage the Ownership Switch which selects whether or not the device is allowing ownership to be taken from it. 
  /// </summary>
  public class LocalOwnershipEnumSwitchFunction : EnumToSwitch<OwnershipState>
  {
    /// <summary>
    /// Only Mine maps to the switch LED on, and the switch toggles between Mine
    /// and NotOwned.
    /// </summary>
    public LocalOwnershipEnumSwitchFunction(FunctionId enumFunctionId, string switchFunctionName)
      : base(enumFunctionId,
        switchFunctionName,
        new[]{"OwnS", "Ownership Switch"},
        new List<OwnershipState>{ OwnershipState.Mine, OwnershipState.NotOwned},
        new Dictionary<OwnershipState, LedValueEventArgs>{{ OwnershipState.Mine, LedValueEventArgs.On } },
        AssignerFunctionLocation.Main,
        null,
        null,
        null, true, false)
    {
    }

    protected override void EnumValueChanged(OwnershipState newValue)
    {
      base.EnumValueChanged(newValue);
      // The switch legend names the action available from the new state, so it changes with every
      // state change.
      SwitchAssignerFunction.ReplaceLegends(newValue.ToLegends(), true);
    }
  }
}

namespace DraneNo.IODevice.GenericControl
{
  using PRIRORA.DraneNo.PriroraVendor.Ownership;
  /// <summary>
  /// Legend pairs are short then long text; NotOwned deliberately shares the "Own" legends
  /// with Error.
  /// </summary>
  internal static class OwnershipStateLegends
  {
    private static readonly string[] OwnLegends = {"Own ", "Own"}; 
    private static readonly string[] TakeLegends = { "Take", "Take" };
    private static readonly string[] ReleaseLegends = { "Rel ", "Release" };
    private static readonly string[] ReleasedAutomaticLegends = OwnLegends;

    public static string[] ToLegends(this OwnershipState state)
    {
      switch (state)
      {
        case OwnershipState.NotOwned: return ReleasedAutomaticLegends;
        case OwnershipState.Error: return OwnLegends;
        case OwnershipState.OwnedByOther: return TakeLegends;
        case OwnershipState.Mine: return ReleaseLegends;
        // Any state without legends throws here, so a new OwnershipState needs an entry here.
        default: throw new System.ArgumentOutOfRangeException();
      }
    }
  }
}
