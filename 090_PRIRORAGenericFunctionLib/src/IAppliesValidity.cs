using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Implemented by system items that can be marked valid or invalid under external control (typically control surface
  ///   hardware)
  /// </summary>
  public interface IAppliesValidity
  {
    /// <summary>
    ///   Applies the external validity.
    /// </summary>
    /// <param name="valid">if set to <c>true</c> [valid].</param>
    void ApplyExternalValidity(bool valid);

    /// <summary>
    ///  Applies the external validity.
    /// </summary>
    /// <param name="inputValidity">Input validity</param>
    /// <param name="outputValidity">Output validity</param>
    void ApplyExternalValidity(InputValidity? inputValidity = null, OutputValidity? outputValidity = null);
  }
}
