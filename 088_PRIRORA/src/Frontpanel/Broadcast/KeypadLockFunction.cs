/*
 * Defines a boolean keypad lock setting that starts false. It is exposed as a switch with the
 * legends Lock, Lkuser and Lock User Keys, stored with the showfile and never grouped.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace Frontpanel.Broadcast
{
  internal class KeypadLockFunction : BoolGenericFunction
  {
    public KeypadLockFunction(string name, AssignerRegularity regularity, int regular, int index)
      : base(InitialBoolValue)
    {
      SetFunctions(
        new SwitchGenericAssignerFunction(name, regularity, regular, index,
          new[] { "Lock", "Lkuser", "Lock User Keys" }, this),

        new ShowfileStorageGenericStorage(this),
        new NoGenericGrouping(this)
      );
    }

    /// <summary>
    /// The value is shared by every instance, so each new keypad lock starts false.
    /// </summary>
    private static readonly BoolValueEventArgs InitialBoolValue = BoolValueEventArgs.False;

    protected override void UpdateHardware()
    {
    }
  }
}
