using PRIRORA.IONet.GenericControl;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using System;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
  /// <summary>
  /// Single shared instance; the conversion holds no state.
  /// </summary>
  public class BoolToOwnershipStateConverter : IConvertsBoolToEnum<OwnershipState>
  {
    private BoolToOwnershipStateConverter() { }
    public static readonly BoolToOwnershipStateConverter Instance = new BoolToOwnershipStateConverter();

    #region IConvertsBoolToEnum<OwnershipState>
    /// <summary>
    /// Convert the OwnershipState state to boolean status. Only the externally owned state is true.
    /// Throws an exception if not recognized as an existing state.
    /// </summary>
    /// <param name="ownershipState"></param>
    /// <returns></returns>
    public bool ToBool(PriroraVendor.Ownership.OwnershipState ownershipState)
    {
      switch (ownershipState)
      {
        // Only OwnedExternal is true; the other three states all read false, so the bool-to-enum
        // round trip is lossy.
        case OwnershipState.OwnedExternal:
          return true;
        case OwnershipState.OwnedInternally:
        case OwnershipState.ReleasedAutomatic:
        case OwnershipState.ReleasedExternal:
          return false;
        default:
          throw new ArgumentOutOfRangeException("ownershipState");
      }
    }

    /// <summary>
    /// Convert boolean status to ownership state, translating to Owned External or ReleasedAutomatic
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public OwnershipState ToEnum(bool status)
    {
      // false always becomes ReleasedAutomatic, never OwnedInternally or ReleasedExternal.
      return status ? OwnershipState.OwnedExternal : OwnershipState.ReleasedAutomatic;
    }
    #endregion IConvertsBoolToEnum<OwnershipState>
  }
}
