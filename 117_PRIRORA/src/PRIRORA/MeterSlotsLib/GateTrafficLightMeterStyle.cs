namespace PRIRORA.MeterSlotsLib
{
  /// <summary>
  /// specifies the style of the gate level traffic light meter readings
  /// </summary>
  public enum GateTrafficLightMeterStyle
  {
    /// <summary>
    /// 'gate is open above threshold' means animation above and closed below
    /// </summary>
    Drawmer = 0,

    /// <summary>
    /// 'gate is open above threshold' means animation above 'closed and static below'
    /// </summary>
    CSeries = 1
  }
}
