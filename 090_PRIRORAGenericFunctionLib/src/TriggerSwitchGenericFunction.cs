using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Switch for trigger type
  /// </summary>
  public abstract class TriggerSwitchGenericFunction : GenericFunction
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="TriggerSwitchGenericFunction" /> class.
    /// </summary>
    /// <param name="functionId">The function identifier.</param>
    /// <param name="legends">The legends.</param>
    /// <param name="pressedLedStatus">The pressed LED status.</param>
    /// <param name="releasedLedStatus">The released LED status.</param>
    protected TriggerSwitchGenericFunction(FunctionId functionId, string[] legends, LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off)
      : base(SwitchValueEventArgs.NotSet, false)
    {
      // Trigger switches never keep a value for snapshots and never follow a group, so storage and
      // grouping are always the no-op kinds; only the assigner varies. The assigner is handed this
      // instance, so it can call back into TriggerInput on a press and show the pressed and
      // released LED states.
      SetFunctions(new TriggerSwitchGenericAssignerFunction(functionId, legends, this, pressedLedStatus, releasedLedStatus), new NoGenericStorage(this),
                   new NoGenericGrouping(this));
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="TriggerSwitchGenericFunction" /> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="regularity">The regularity.</param>
    /// <param name="regular">The regular.</param>
    /// <param name="index">The index.</param>
    /// <param name="legends">The legends.</param>
    /// <param name="pressedLedStatus">The pressed LED status.</param>
    /// <param name="releasedLedStatus">The released LED status.</param>
    protected TriggerSwitchGenericFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off)
      : this(new FunctionId(name, regularity, regular, index), legends, pressedLedStatus, releasedLedStatus)
    {
    }

    /// <summary>
    ///   Gets the TriggerSwitchGenericAssignerFunction.
    /// </summary>
    /// <value>
    ///   The TriggerSwitchGenericAssignerFunction.
    /// </value>
    public TriggerSwitchGenericAssignerFunction TriggerSwitchGenericAssignerFunction => GenericAssignerFunction as TriggerSwitchGenericAssignerFunction;

    /// <summary>
    ///   Actions required to trigger action port - overridden by derived class to implement specific function.
    /// </summary>
    protected internal abstract void TriggerInput();

    /// <summary>
    ///   Updates the hardware - not expected to do anything, trigger functions don't have LEDs.
    /// </summary>
    protected sealed override void UpdateHardware()
    {
    }
  }
}
