using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// A disableable function which implements a simple trigger mechanism when the switch button is pressed.
  ///
  /// Includes an additional parameter when carrying out the trigger.
  /// </summary>
  /// <remarks>
  /// If you need event assignments based upon changes in the Switch input value, use <see cref="EventSwitchAssignerFunction"/>.
  /// If you need nothing to occur when the button is pressed, use <see cref="EventTriggerSwitchAssignerFunction"/>.
  /// If you need a LED which illuminates on press, consider <see cref="LightWhilstPressedSwitchAssignerFunction"/>
  /// </remarks>
  public class ParamEventTriggerSwitchAssignerFunction<T> : TriggerSwitchAssignerFunction
  {

    readonly Action<T> _triggerAction;
    readonly T _userData;

    public ParamEventTriggerSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string[] legends,
      Action<T> triggerAction,
      T triggerValue) 
      : base(name, regularity, regular, index, LedStatus.On, LedStatus.Off, LedStatus.Off)
    {

      AddLegends(legends);

      _triggerAction = triggerAction;
      _userData = triggerValue;
    }

    protected override void TriggerInput()
    {
      _triggerAction(_userData);
    }
  }
}
