/*
 * Reads six consecutive raw meter values for one filter band and turns them into one set of biquad
 * coefficients wrapped in an EQGraphValueEventArgs. Update must run first to fill the properties
 * from the meter slots; GetEQGraphValueEventArgs then checks those values and picks a formula by
 * EqType. Unusable input yields a flat response rather than an exception.
 */
namespace PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ
{
  using System;
  using System.Collections.Generic;

  using PRIRORA.MeterSlotsLib; //MeterSlots;
  using PRIRORA.NetworkTypes; //EQGraphValueEventArgs;  MeterGraphPrepareEventArgs;

  public class DynamicEQMeteredGraphCoeffs
  {
    #region Public Properties

    /// <summary>
    /// Gets or sets the filter type.
    /// </summary>
    public double EqType { get; private set; }

    /// <summary>
    /// Gets or sets the center frequency (at the corner of the filter), in radians.
    /// </summary>
    public double WCoeff { get; private set; }

    /// <summary>
    /// Gets or sets the Q factor for the filter.
    /// </summary>
    public double QCoeff { get; private set; }

    /// <summary>
    /// Gets or sets the dynamic Gain Db.
    /// </summary>
    public double DynGainDb { get; private set; }

    /// <summary>
    /// Gets or sets the static Gain Db.
    /// </summary>
    public double StaticGainDb { get; private set; }

    /// <summary>
    /// Gets or sets the fs.
    /// </summary>
    public double Fs { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// The update.
    /// </summary>
    /// <param name="sourceInfo">
    /// The meter slot update.
    /// </param>
    public void Update(MeterGraphPrepareEventArgs.SourceInfo sourceInfo)
    {
      // The first meter's number is the base index of the block; its type is used for every read.
      var meterType = sourceInfo.FirstMeter.MeterType;
      var meterNum = sourceInfo.FirstMeter.MeterNum;

      // Slots are read in the order type, w, q, dynamic gain, static gain, sample rate, so a base
      // of 10 reads indexes 10 through 15.
      this.EqType = MeterSlots.GetRawMeterValueByIndex(meterNum, meterType);
      this.WCoeff = MeterSlots.GetRawMeterValueByIndex(meterNum + 1, meterType);
      this.QCoeff = MeterSlots.GetRawMeterValueByIndex(meterNum + 2, meterType);
      this.DynGainDb = MeterSlots.GetRawMeterValueByIndex(meterNum + 3, meterType);
      this.StaticGainDb = MeterSlots.GetRawMeterValueByIndex(meterNum + 4, meterType);
      this.Fs = MeterSlots.GetRawMeterValueByIndex(meterNum + 5, meterType);
    }

    private bool IsInvalid(double value)
    {
      // A NaN or infinite meter value makes the whole coefficient set unusable.
      return double.IsNaN(value) || double.IsInfinity(value);
    }

    public EQGraphValueEventArgs GetEQGraphValueEventArgs()
    {
      double a0, a1, a2, b1, b2;

      // Any NaN or infinite value, or a w, q or sample rate of zero or below, gives a0 of 1 with
      // all other coefficients zero, a flat unity response; Fs is overwritten with 48000, so later
      // calls also see that rate.
      if (this.IsInvalid(this.EqType) 
        || this.IsInvalid(this.WCoeff) 
        || this.IsInvalid(this.QCoeff)
        || this.IsInvalid(this.DynGainDb)
        || this.IsInvalid(this.StaticGainDb)
        || this.IsInvalid(this.Fs)
        || this.WCoeff <= 0 
        || this.QCoeff <= 0 
        || this.Fs <= 0)
      {
        b2 = a1 = a2 = b1 = 0;
        a0 = 1;
        Fs = 48000;
      }
      else
      {
        // The gains are summed and divided by 40, which gives the square root of the linear gain:
        // 6 dB total gives 10^0.15, about 1.41.
        double G = Math.Pow(10.0, (DynGainDb + StaticGainDb) / 40.0);
        if (EqType.Equals(0))
        {
          double cosw = Math.Cos(WCoeff);
          double alpha = Math.Sin(WCoeff) * QCoeff;
          double b1_2 = (-2) * cosw;
          double ap = alpha * G;
          double am = alpha / G;
          double a0_1 = 1 + ap;
          double a0_2 = 1 - ap;
          double a0_inv = 1 + am;
          double b0_1 = b1_2;
          double b0_2 = 1 - am;
          double a0_1_gain = 1 / a0_1;
          double a0inv = 1 / a0_inv;
          a1 = b1_2 * a0_1_gain;
          a2 = a0_2 * a0_1_gain;
          b1 = -b0_1 * a0inv;
          b2 = -b0_2 * a0inv;
          // With G of 1, ap equals am, so a0 comes out as exactly 1.
          a0 = a0_1 * a0inv;
        }
        else
        {
          double V = G;
          double wqSqrtV = WCoeff * QCoeff * Math.Sqrt(V);
          double WC2 = WCoeff * WCoeff;
          double WC2_V = WC2 * V;
          // EqType 1 and every other nonzero type swap which denominator carries V; with V of 1
          // both denominators match and a0 becomes 1.
          if (EqType.Equals(1))
          {
            double den = wqSqrtV + WC2 + V;
            double one_den = 1.0 / den;
            double den2 = 1.0 / (WC2_V + wqSqrtV + 1.0);
            a1 = 2.0 * (V - WC2) * one_den;
            a2 = (WC2 - wqSqrtV + V) * one_den;
            b1 = 2.0 * (WC2_V - 1.0) * den2;
            b2 = (wqSqrtV - WC2_V - 1.0) * den2;
            a0 = V * den * den2;
          }
          else
          {
            double den = WC2_V + wqSqrtV + 1.0;
            double one_den = 1.0 / den;
            double den2 = 1.0 / (WC2 + wqSqrtV + V);
            a1 = 2.0 * (1.0 - WC2_V) * one_den;
            a2 = (WC2_V - wqSqrtV + 1.0) * one_den;
            b1 = 2.0 * (WC2 - V) * den2;
            b2 = (wqSqrtV - WC2 - V) * den2;
            a0 = V * den * den2;
          }
        }
      }
      return new EQGraphValueEventArgs(new List<EQGraphValueEventArgs.EQBiquadParams> { new EQGraphValueEventArgs.EQBiquadParams(a1, a2, b1, b2, a0, -1) }, Fs, true);
    }
    #endregion
  }
}
