using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// A disableable function which implements a simple trigger mechanism when the switch button is pressed.
  /// </summary>
  /// <remarks>
  /// If you need event assignments based upon changes in the Switch input value, use <see cref="EventSwitchAssignerFunction"/>.
  /// If you need a LED which illuminates on press, consider <see cref="LightWhilstPressedSwitchAssignerFunction"/>.
  /// </remarks>
  public class EventTriggerSwitchAssignerFunction : TriggerSwitchAssignerFunction
  {

    #region Instance Fields

    readonly Action _triggerAction;
    #endregion Instance Fields

    #region Constructors

    /// <summary>
    /// Builds the function id from name, regularity, regular and index.
    /// </summary>
    public EventTriggerSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string[] legends,
      Action triggerAction,
      LedStatus? pressedLedStatus = null,
      LedStatus? releasedLedStatus = null,
      LedStatus? initialLedStatus = null,
      LedColourType baseColour = LedColourType.Normal)
      : this(
        new FunctionId(name, regularity, regular, index),
        legends,
        triggerAction,
        pressedLedStatus,
        releasedLedStatus,
        initialLedStatus,
        baseColour)
    {
    }

    /// <summary>
    /// A switch whose LED shows <paramref name="ledOffColour"/> while it is not pressed (and at first), in LEDs of
    /// the colour type <paramref name="switchType"/> (150's mix pass "Store As" soft key).
    /// </summary>
    public EventTriggerSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string[] legends,
      Action triggerAction,
      LedStatus ledOffColour,
      LedColourType switchType)
      : this(
        new FunctionId(name, regularity, regular, index),
        legends,
        triggerAction,
        releasedLedStatus: ledOffColour,
        baseColour: switchType)
    {
    }

    /// <summary>
    /// Legends are added without a null check, unlike the optional-legend classes here.
    /// </summary>
    public EventTriggerSwitchAssignerFunction(
      FunctionId functionId,
      string[] legends,
      Action triggerAction,
      LedStatus? pressedLedStatus = null,
      LedStatus? releasedLedStatus = null,
      LedStatus? initialLedStatus = null,
      LedColourType baseColour = LedColourType.Normal)
      : base(
        functionId,
        pressedLedStatus,
        releasedLedStatus,
        initialLedStatus,
        baseColour)
    {
      AddLegends(legends);

      _triggerAction = triggerAction;
    }

    #endregion Constructors

    #region Methods

    protected override void TriggerInput()
    {
      _triggerAction();
    }

    #endregion Methods
  }
}
