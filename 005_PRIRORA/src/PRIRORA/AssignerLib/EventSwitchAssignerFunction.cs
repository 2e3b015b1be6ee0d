using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// A disableable function which implements an event to occur when the of the Switch input value changes.
  /// </summary>
  /// <remarks>
  /// If you want a trigger on a button and will only have one button, consider <see cref="EventTriggerSwitchAssignerFunction"/>.
  /// If you need a LED which illuminates on press, consider <see cref="LightWhilstPressedSwitchAssignerFunction"/>
  /// </remarks>
  public class EventSwitchAssignerFunction : DisableableAssignerFunction
  {

    #region Instance Fields
    readonly Action<EventSwitchAssignerFunction, SwitchValueEventArgs> _inputAction;
    #endregion Instance Fields

    #region Constructors

    /// <summary>
    /// Passes null legends, so no legends are added.
    /// </summary>
    public EventSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      LedStatus status,
      Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction)
      : this(
        name,
        regularity,
        regular,
        index,
        null,
        inputAction,
        status)
    {
    }

    /// <summary>
    /// Uses the default initial status Off and no legends.
    /// </summary>
    public EventSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction)
      : this(name, regularity, regular, index, null, inputAction)
    {
    }


    /// <summary>
    /// A null initial status gives a null initial value to the base. Legends are optional.
    /// </summary>
    public EventSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string[] legends,
      Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction,
      LedStatus? initialStatus = LedStatus.Off,
      LedColourType baseColour = LedColourType.Normal)
      : base(
        name,
        regularity,
        regular,
        index,
        DisplayAs.Switch,
        initialStatus?.ToLedValueEventArgs(),
        baseColour: baseColour)
    {

      if (legends != null)
      {
        AddLegends(legends);
      }
      _inputAction = inputAction;
    }

    Action<EventSwitchAssignerFunction, SwitchValueEventArgs> InputAction => _inputAction;

    #endregion Constructors

    #region Methods

    protected internal override void Input(ValueEventArgs e)
    {
      // Non-switch input is silently ignored.
      if (e is SwitchValueEventArgs switchValueEventArgs)
      {
        InputAction(this, switchValueEventArgs);
      }
    }

    #endregion Methods
  }
}
