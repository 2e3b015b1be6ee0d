namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Functions that can scale their real values without removing the User's preset values
  /// </summary>
  public interface IScalesRealFunctionValues
  {
    /// <summary>
    ///   Scales the val.
    /// </summary>
    /// <param name="originalStartValue">The original start value.</param>
    /// <param name="originalEndValue">The original end value.</param>
    /// <param name="scaleFraction">The scale fraction.</param>
    /// <param name="newStartValue">Optional value collar for avoiding out of law faders</param>
    /// <returns></returns>
    double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = null);

    /// <summary>
    /// Accurately models the fade inaccuracies created by the hardware/fade timer/coefficients the hardware writes for processing...
    /// </summary>
    /// <param name="startValue">The start value.</param>
    /// <param name="endValue">The end value.</param>
    /// <param name="glideInitialValue">Initial value at the start of the glide.</param>
    /// <param name="glideFinalValue">The glide final value.</param>
    void GetGlideInitialAndFinalValues(double startValue, double endValue, out double glideInitialValue, out double glideFinalValue);
  }
}
