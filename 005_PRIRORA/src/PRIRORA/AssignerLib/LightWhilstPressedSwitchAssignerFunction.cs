using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// A disableable function which implements a simple trigger mechanism when the switch button is pressed.
  /// </summary>
  /// <remarks>
  /// If you need event assignments based upon changes in the Switch input value, use <see cref="EventSwitchAssignerFunction"/>.
  /// If you need nothing to occur when the button is pressed, use <see cref="LightWhilstPressedSwitchAssignerFunction"/>.
  /// </remarks>
  public class LightWhilstPressedSwitchAssignerFunction : TriggerSwitchAssignerFunction
  {
    public LightWhilstPressedSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string[] legends,
      LedStatus pressedLedStatus = LedStatus.On,
      LedStatus releasedLedStatus = LedStatus.Off,
      LedStatus? initialLedStatus = null,
      LedColourType baseColour = LedColourType.Normal)
      : this(
        new FunctionId(name, regularity, regular, index),
        legends,
        pressedLedStatus, 
        releasedLedStatus,
        initialLedStatus,
        baseColour)
    {
    }

    protected LightWhilstPressedSwitchAssignerFunction(
      FunctionId functionId,
      string[] legends,
      LedStatus pressedLedStatus = LedStatus.On,
      LedStatus releasedLedStatus = LedStatus.Off,
      LedStatus? initialLedStatus = null,
      LedColourType baseColour = LedColourType.Normal)
      : base(
        functionId,
        pressedLedStatus,
        releasedLedStatus,
        initialLedStatus,
        baseColour,
        legends)
    {
    }

    /// <summary>
    /// Sealed and empty so subclasses cannot add a trigger action.
    /// </summary>
    protected sealed override void TriggerInput()
    {
    }
  }
}
