namespace PRIRORA.MeterSlotsLib
{
  /// <summary>
  /// Specifies the signal format as utilized by SystemT GuiServers and DSPs
  /// </summary>
  public enum SignalFormat
  {
    /// <summary>
    /// linear level representation
    /// </summary>
    Linear = 0,

    /// <summary>
    /// logarithmic level representation, i.e. meter bar fraction
    /// </summary>
    Logarithmic = 1,

    /// <summary>
    /// the amount of LED segments lit
    /// </summary>
    NumberOfLitSegments = 2,

    /// <summary>
    /// Dante device meter levels in decibels, as a ConMon metering message carries them
    /// </summary>
    Dante = 3
  }
}
