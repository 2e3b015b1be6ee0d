/*
 * Defines a boolean show-path-name setting that starts true and is operated through a switch with
 * three legends. It is saved with the showfile and not grouped, and it is built the same way as
 * the keypad lock setting apart from its legends and initial value.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace Frontpanel.Broadcast
{
  internal class ShowPathNameFunction : BoolGenericFunction
  {
    public ShowPathNameFunction(string name, AssignerRegularity regularity, int regular, int index)
      : base(InitialBoolValue)
    {
      SetFunctions(
        new SwitchGenericAssignerFunction(name, regularity, regular, index,
          new[] { "SPtN", "ShPthN", "Show Path Name" }, this),

        new ShowfileStorageGenericStorage(this),
        new NoGenericGrouping(this)
      );
    }

    private static readonly BoolValueEventArgs InitialBoolValue = BoolValueEventArgs.True;
    protected override void UpdateHardware()
    {
    }
  }
}
