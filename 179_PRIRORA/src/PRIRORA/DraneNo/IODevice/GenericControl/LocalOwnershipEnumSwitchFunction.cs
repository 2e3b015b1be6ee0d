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
    /// Only OwnedExternal maps to the switch LED on, and the switch toggles between OwnedExternal
    /// and ReleasedAutomatic.
    /// </summary>
    public LocalOwnershipEnumSwitchFunction(FunctionId enumFunctionId, string switchFunctionName)
      : base(enumFunctionId,
        switchFunctionName,
        new[]{"OwnS", "Ownership Switch"},
        new List<OwnershipState>{ OwnershipState.OwnedExternal, OwnershipState.ReleasedAutomatic},
        new Dictionary<OwnershipState, LedValueEventArgs>{{ OwnershipState.OwnedExternal, LedValueEventArgs.On } },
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
  /// Legend pairs are short then long text; ReleasedAutomatic deliberately shares the "Own" legends
  /// with OwnedInternally.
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
        case OwnershipState.ReleasedAutomatic: return ReleasedAutomaticLegends;
        case OwnershipState.OwnedInternally: return OwnLegends;
        case OwnershipState.ReleasedExternal: return TakeLegends;
        case OwnershipState.OwnedExternal: return ReleaseLegends;
        // Any state without legends throws here, so a new OwnershipState needs an entry here.
        default: throw new System.ArgumentOutOfRangeException();
      }
    }
  }
}
