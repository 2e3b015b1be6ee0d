/*
 * Holds the settings for one dynamic equaliser band: filter type, W0, Q, gain range and static
 * gain, plus the detector's threshold, slope, attack, release and trigger mode. The constructor
 * calls InitDefaults, so every property has a value on a new object. InitDefaults can be called
 * again to reset it.
 */
using System;
using PRIRORA.NetworkTypes;

namespace AudioEngine
{
  /// <summary>
  /// Holds a complete set of parameters for a Dynamic Equaliser band.
  /// </summary>
  class DynamicEqParams
  {
    public DynamicEqParams()
    {
      InitDefaults();
    }

    // Init band parameters
    public void InitDefaults()
    {
      Type = 0;
      W0 = 1f;
      Q = 1f;
      GainRangeDb = 0f;
      StaticGainDb = 0f;

      Threshold = 1f;
      Slope = 1f;
      Attack = 0.01f;
      Release = 0.0001f;
      TriggerMode = DynamicEqTriggerMode.SIDECHAIN;
    }


    #region Public Properties - Automatically Updated Private Data
  
    public int Type { get; set; }

    public float W0 { get; set; }

    public float Q { get; set; }

    public float GainRangeDb { get; set; }

    public float StaticGainDb { get; set; }

    public float Threshold { get; set; }

    public float Slope { get; set; }

    public float Attack { get; set; }

    public float Release { get; set; }

    public DynamicEqTriggerMode TriggerMode { get; set; }
    #endregion
  }
}
