using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib.Specialisations {
  /// <summary>
  ///Trigger switch with optional event action
  /// </summary>
  public class LedEventTriggerSwitchGenericFunction : TriggerSwitchGenericFunction
  {
    /// <summary>
    /// This is stored as given, without a null check; TriggerInput calls it directly.
    /// </summary>
    private readonly Action triggerAction;

    /// <summary>
    /// Trigger switch with optional event action
    ///</summary>
    /// <param name="name">The name.</param>
    /// <param name="regularity">The regularity.</param>
    /// <param name="regular">The regular.</param>
    /// <param name="index">The index.</param>
    /// <param name="legends">The legends.</param>
    /// <param name="triggerAction">The action to execute when triggered</param>
    /// <param name="pressedLedStatus">The pressed LED status.</param>
    /// <param name="releasedLedStatus">The released LED status.</param>
    public LedEventTriggerSwitchGenericFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, Action triggerAction,
      LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off) : this(new FunctionId(name, regularity, regular, index), legends, triggerAction, pressedLedStatus,
      releasedLedStatus)
    {
    }

    /// <summary>
    /// Trigger switch with optional event action
    /// </summary>
    /// <param name="functionId">The function identifier.</param>
    /// <param name="legends">The legends.</param>
    /// <param name="triggerAction">The action to execute when triggered</param>        /// <param name="pressedLedStatus">The pressed LED status.</param>
    /// <param name="releasedLedStatus">The released LED status.</param>
    public LedEventTriggerSwitchGenericFunction(FunctionId functionId, string[] legends, Action triggerAction,
      LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off) : base(functionId, legends, pressedLedStatus, releasedLedStatus)
    {
      // A null action here is only discovered on the first trigger, when invoking it throws a
      // NullReferenceException.
      this.triggerAction = triggerAction;
    }

    /// <summary>
    /// subvert standard TriggerInput, instead invoke action
    /// </summary>
    protected internal sealed override void TriggerInput()
    {
      // simple enough - just call back to the calling code to allow it to action whatever
      triggerAction();
    }
  }
}
