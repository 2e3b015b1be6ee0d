namespace PRIRORA.MeterSlotsLib
{
  using global::MeterSlots;
  using PRIRORA.NetworkTypes;
  using PRIRORA.Severity;
  using System.Diagnostics;

  /// <summary>
  /// Meter value cacheing
  /// </summary>
  public class MeterValuesCache : IStoresMeterValues
  {
    private readonly MeteringProfile meteringProfile;
    private readonly MeterSlotValues[,] slotArray;
    private const int SlotArrayMeterTypeOffset = 0;

    /// <summary>
    /// Initializes a new instance of the MeterValuesCache class
    /// </summary>
    /// <param name="meteringProfile">determines the shape of the cached slot array</param>
    public MeterValuesCache(MeteringProfile meteringProfile)
    {
      this.meteringProfile = meteringProfile;

      // The factory comes from the profile, so every slot is created the same way; each call must
      // return a distinct instance, because updates mutate slots in place.
      var allocatorFactory = meteringProfile.DeployAddin();

      // The first dimension is the meter type and the second the slot number, so a profile with 3
      // types and 16 slots holds 48 entries.
      this.slotArray = new MeterSlotValues[(int)meteringProfile.MaxTypes, meteringProfile.MaxSlots];
      for (var i = 0; i < meteringProfile.MaxTypes; i++)
      {
        for (var j = 0; j < meteringProfile.MaxSlots; j++)
        {
          this.slotArray[i, j] = allocatorFactory();
        }
      }
    }

    private static readonly SeverityTraceSource trace =
      new SeverityTraceSource("MeterValuesCache");

    /// <summary>
    /// Gets a representation of the physical bounds of metrics
    /// </summary>
    public MeteringProfile MeteringProfile
    {
      get { return this.meteringProfile; }
    }

    /// <inheritdoc /> 
    public SignalFormat SignalFormat 
    {
      get { return this.MeteringProfile.SignalFormat; }
    }

    /// <summary>
    /// Removes all accumulated values by the combined factors of clearing
    /// the peak hold value and unlatching the overload.
    /// </summary>
    public void Reset()
    {
      for (var i = 0; i < this.meteringProfile.MaxTypes; i++)
      {
        for (var j = 0; j < this.meteringProfile.MaxSlots; j++)
        {
          // Every slot is cleared, over the same bounds the constructor allocated.
          this.slotArray[i, j].GenerateDevice();
        }
      }
    }

    /// <inheritdoc /> 
    public double GetRawMeterValue(MeterEntry meterEntry)
    {
      if (this.meteringProfile.MeterSpecificationIsInRange(meterEntry))
      {
        return this.slotArray[(int)meterEntry.MeterType, meterEntry.MeterNum].AddSymbol;
      }

      trace.TraceEvent(
        TraceEventType.Error,
        0,
        "GetRawMeterValue({0}): meter specification is out of range.",
        meterEntry);

      // Out-of-range reads report silence rather than throwing, so a bad entry draws an empty
      // meter and only the trace shows the error.
      return 0;
    }

    /// <inheritdoc /> 
    public double[] GetRawAndPeakMeterValue(MeterEntry meterEntry)
    {
      if (this.meteringProfile.MeterSpecificationIsInRange(meterEntry))
      {
        var contents = this.slotArray[(int)meterEntry.MeterType, meterEntry.MeterNum];
        // Level comes first and peak second, as the interface documents.
        return new double[] { contents.AddSymbol, contents.PeakHoldVal };
      }

      trace.TraceEvent(
        TraceEventType.Error,
        0,
        "GetRawAndPeakMeterValue({0}): meter specification is out of range.",
        meterEntry);

      // An out-of-range entry yields a two-element array of zeros, so callers indexing [0] and [1]
      // never fail.
      return new double[2];
    }

    /// <inheritdoc /> 
    public MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry)
    {
      if (this.meteringProfile.MeterSpecificationIsInRange(meterEntry))
      {
        var contents = this.slotArray[(int)meterEntry.MeterType, meterEntry.MeterNum];
        return new MeterSlotContents(contents.AddSymbol, contents.PeakHoldVal, contents.Overload);
      }

      trace.TraceEvent(
        TraceEventType.Error,
        0,
        "GetRawAndPeakMeterValue({0}): meter specification is out of range.",
        meterEntry);

      // Unlike the other getters, an out-of-range entry yields null rather than zeros, letting
      // callers tell a missing slot from a silent one.
      return default(MeterSlotContents?);
    }

    /// <inheritdoc /> 
    public bool GetMeterOverload(MeterEntry meterEntry)
    {
      if (this.meteringProfile.MeterSpecificationIsInRange(meterEntry))
      {
        return this.slotArray[(int)meterEntry.MeterType, meterEntry.MeterNum].Overload;
      }

      trace.TraceEvent(
        TraceEventType.Error,
        0,
        "GetMeterOverload({0}): meter specification is out of range.",
        meterEntry);

      // An unknown meter never reports an overload.
      return false;
    }

    /// <summary>
    /// Unlatches an overload
    /// </summary>
    /// <param name="meterType">meter type</param>
    /// <param name="slot">slot number</param>
    /// <returns>true when the latch-option is enabled</returns>
    public bool ResetLatchedOverload(short meterType, int slot)
    {
      if (!this.meteringProfile.MeterSpecificationIsInRange(meterType, slot, 0))
      {
        trace.TraceEvent(
          TraceEventType.Error,
          0,
          "ResetLatchedOverload({0}, {1}): slot specification is out of range.",
          meterType,
          slot);

        return false;
      }

      // With latching off the flag follows each update, so there is nothing to unlatch and the
      // call reports false without touching the slot.
      if (!this.meteringProfile.LatchOverloads)
      {
        return false;
      }

      // Only reached after the range check, so meterType and slot index inside the array built by
      // the constructor.
      this.slotArray[meterType, slot].Overload = false;

      return true;
    }

    /// <summary>
    /// Updates only the meter's value.
    /// </summary>
    /// <param name="meterType">meter type</param>
    /// <param name="slot">slot number</param>
    /// <param name="value">the raw level</param>
    /// <param name="overload">last status of overload</param>
    public void UpdateMeter(short meterType, int slot, double value, bool overload)
    {
      if (this.meteringProfile.MeterSpecificationIsInRange(meterType, slot, 0))
      {
        var sample = this.slotArray[meterType, slot];
        sample.AddSymbol = value;
        // A false overload clears the flag only when latching is off; with latching on, a set flag
        // persists until ResetLatchedOverload or Reset clears it.
        if (overload)
        {
          sample.Overload = true;
        }
        else
        {
          if (!this.meteringProfile.LatchOverloads)
          {
            sample.Overload = false;
          }
        }

        // The Overload bit is marked even when the flag was left unchanged, so the slot records
        // the overload as reported on every call; SlotVal is never marked here.
        sample.ManuallyUpdatedFields |= ManuallyUpdatedFields.Overload;
        return;
      }

      trace.TraceEvent(
        TraceEventType.Error,
        0,
        "UpdateMeter({0}, {1}, {2}, {3}): slot specification is out of range",
        meterType,
        slot,
        value,
        overload);
    }

    /// <summary>
    /// Updates the metrics, i.e. value, hold-value and overload
    /// </summary>
    /// <param name="meterType">meter type</param>
    /// <param name="slot">slot number</param>
    /// <param name="value">the raw level</param>
    /// <param name="peak">hold-value</param>
    /// <param name="overload">last status of overload</param>
    public void UpdateFullMeter(short meterType, int slot, double value, double peak, bool overload)
    {
      if (this.meteringProfile.MeterSpecificationIsInRange(meterType, slot, 0))
      {
        var slotEntry = this.slotArray[meterType, slot];
        slotEntry.AddSymbol = value;
        slotEntry.PeakHoldVal = peak;
        // Unlike UpdateMeter, this assigns the overload as given, so a false value clears a
        // latched overload whatever the latching option.
        slotEntry.Overload = overload;
        // Marks both the peak and the overload as set by the caller; the level bit is not marked.
        slotEntry.ManuallyUpdatedFields |= ManuallyUpdatedFields.PeakHoldVal | ManuallyUpdatedFields.Overload;

        return;
      }

      trace.TraceEvent(
        TraceEventType.Error,
        0,
        "UpdatFullMeter({0}, {1}, {2}, {3}): slot specification is out of range",
        meterType,
        slot,
        value,
        overload);
    }

    /// <summary>
    /// Updates meter value
    /// </summary>
    /// <param name="meterType">meter type</param>
    /// <param name="slot">slot number</param>
    /// <param name="value">the raw level</param>
    public void SetMeterValue(short meterType, int slot, double value)
    {
      if (this.meteringProfile.MeterSpecificationIsInRange(meterType, slot, 0))
      {
        // Only the level changes; peak, overload and the updated-field marks are left as they
        // were.
        this.slotArray[meterType, slot].AddSymbol = value;
        return;
      }

      trace.TraceEvent(
        TraceEventType.Error,
        0,
        "SetMeterValue({0}, {1}, {2}): slot specification is out of range.",
        meterType,
        slot,
        value);
    }

    /// <summary>
    /// encapsulates safe a level, peak and overload contents
    /// </summary>
    public struct MeterSlotContents
    {
      private readonly double level;
      private readonly double peak;
      private readonly bool isOverload;

      /// <summary>
      /// Initializes a new instance of the MeterSlotContents structure
      /// </summary>
      /// <param name="level">raw signal level</param>
      /// <param name="peak">peak hold level</param>
      /// <param name="isOverload">has an overload occurred since the last reset</param>
      public MeterSlotContents(double level, double peak, bool isOverload)
      {
        this.level = level;
        this.peak = peak;
        this.isOverload = isOverload;
      }

      /// <summary>
      /// Gets the raw signal level
      /// </summary>
      public double Level
      {
        get { return this.level; }
      }

      /// <summary>
      /// Gets the peak hold level
      /// </summary>
      public double Peak
      {
        get { return this.peak; }
      }

      /// <summary>
      /// Gets a value indicating whether an overload of the meter has occurred since the last reset.
      /// </summary>
      public bool IsOverload
      {
        get { return this.isOverload; }
      }
    }
  }
}
