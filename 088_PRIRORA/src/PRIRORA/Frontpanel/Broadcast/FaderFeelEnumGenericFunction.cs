/*
 * Wraps the fader feel mode as a generic enum setting made of one assigner function shown as
 * individual buttons, showfile storage and no grouping. It also adds three switches, each mapped
 * to Light, Medium or Heavy.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.Frontpanel.Broadcast
{
  public class FaderFeelEnumGenericFunction : EnumGenericFunction<FaderFeelMode>
  {
    public FaderFeelEnumGenericFunction(string name, AssignerRegularity regularity,
      int regular, int index, EnumValueEventArgs<FaderFeelMode> initValue,
      string[] legends = null)
      : base(initValue)
    {
      // When legends is null, the default pair FdrF and Fader Feel is used.
      SetFunctions(
      new EnumGenericAssignerFunction<FaderFeelMode>(
        name, regularity, regular, index,
        legends ?? new[] { "FdrF", "Fader Feel" },

      this, DisplayAs.IndividualButton),

      new ShowfileStorageGenericStorage(this),
      new NoGenericGrouping(this)
      );

      /// Fader Feel mode control
      new EnumToSwitch<FaderFeelMode>(
        GenericAssignerFunction.Id, "FaderFeelGenericCtrl.Light", new[] { "Lght", "Light" },
        FaderFeelMode.Light);

      // Like the Light switch, this one keys to GenericAssignerFunction.Id, which is read after
      // SetFunctions has run, and pairs a control name with a single mode value.
      new EnumToSwitch<FaderFeelMode>(
        GenericAssignerFunction.Id, "FaderFeelGenericCtrl.Medium", new[] { "Med", "Medium" },
        FaderFeelMode.Medium);

      new EnumToSwitch<FaderFeelMode>(
        GenericAssignerFunction.Id, "FaderFeelGenericCtrl.Heavy", new[] { "Hvy", "Heavy" },
        FaderFeelMode.Heavy);
    }
    protected override void UpdateHardware()
    {
    }
  }
}
