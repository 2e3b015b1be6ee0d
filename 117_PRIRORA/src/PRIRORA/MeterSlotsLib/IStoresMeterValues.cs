namespace PRIRORA.MeterSlotsLib
{
  using PRIRORA.NetworkTypes;

  /// <summary>
  /// Define the meter specification information used to determine which slot to get the values from.
  /// </summary>
  public interface IStoresMeterValues
  {
    /// <summary>
    /// Gets the alignment convention in the interaction between the GUI and the DSP.
    /// </summary>
    SignalFormat SignalFormat { get; }

    /// <summary>
    /// Get the current value of the meter's raw signal value
    /// </summary>
    /// <param name="meterEntry">meter designation, including slot and type</param>
    /// <returns>current level</returns>
    double GetRawMeterValue(MeterEntry meterEntry);

    /// <summary>
    /// Get the raw signal value together with the hold mechanism's output
    /// </summary>
    /// <param name="meterEntry">meter designation, including slot and type</param>
    /// <returns>array consisting of level and peak respectively</returns>
    double[] GetRawAndPeakMeterValue(MeterEntry meterEntry);

    /// <summary>
    /// Gets the slot's contents, encapsulates safe the level, hold-value and overload flag.
    /// </summary>
    /// <param name="meterEntry">meter designation, including slot and type</param>
    /// <returns>struct contents</returns>
    MeterValuesCache.MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry);

    /// <summary>
    /// Determine whether a meter has been overloaded.
    /// </summary>
    /// <param name="meterEntry">meter designation, including slot and type</param>
    /// <returns>the overload flag</returns>
    bool GetMeterOverload(MeterEntry meterEntry);
  }
}
