using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
  /// <summary>
  ///   LED colour functions
  /// </summary>
  public static class LedColour
  {
    /// <summary>
    /// Only Unlit is replaced. Every other value is returned unchanged, including Black and Blink.
    /// For example, (Unlit, Green) gives Green, and (Red, Green) gives Red.
    /// </summary>
    public static LedColourType GetDisplayColour(LedColourType valueColour, LedColourType baseColour) => valueColour == LedColourType.Unlit ? baseColour : valueColour;

    /// <summary>
    /// Get the LED colour to be used for the display. The valueColour
    /// is used unless it is Unlit, in which case the base colour of the
    /// prepare event arg is used.
    /// </summary>
    /// <param name="valueColour"> value colour </param>
    /// <param name="prepareEventArgs"> prepare event arg </param>
    /// <returns> LED colour type </returns>
    public static LedColourType GetDisplayColour(LedColourType valueColour, PrepareEventArgs prepareEventArgs)
    {
      // This overload takes the base colour from the prepare event args and follows the same Unlit
      // rule as the overload above.
      return GetDisplayColour(valueColour, prepareEventArgs.BaseColour);
    }
  }
}
