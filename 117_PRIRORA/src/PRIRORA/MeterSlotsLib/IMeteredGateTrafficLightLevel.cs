namespace PRIRORA.MeterSlotsLib
{
  using PRIRORA.DisplayUtils;

  /// <summary>
  /// Represents a metered gate traffic light level indicator.
  /// </summary>
  public interface IMeteredGateTrafficLightLevel
  {
    /// <summary>
    /// Gets or sets settings specific to a vertical bar meter and traffic lights binding along with fall and hold timings.
    /// </summary>
    MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

    /// <summary>
    /// Gets a value indicating whether the gate sidechain signal represents being above threshold, which is 'low' on the G/Type.
    /// </summary>
    bool MeterOffViaDsp { get; }

    /// <summary>
    /// Gets intensity applicable to a closed gate LED indicator.
    /// </summary>
    double ClosedLedIntensity { get; }

    /// <summary>
    /// Gets intensity applicable to a transitioning gate LED indicator.
    /// </summary>
    double TransitionLedIntensity { get; }

    /// <summary>
    /// Gets intensity applicable to an open gate LED indicator.
    /// </summary>
    double OpenLedIntensity { get; }

    /// <summary>
    /// Refreshes the UI, after something is updated.
    /// </summary>
    void Refresh();

    /// <summary>
    /// Remove the residual hold and de-bounce
    /// </summary>
    void Reset();
  }
}
