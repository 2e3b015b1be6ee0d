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
        // Only Mine is true; the other three states all read false, so the bool-to-enum
        // round trip is lossy.
        case OwnershipState.Mine:
          return true;
        case OwnershipState.Error:
        case OwnershipState.NotOwned:
        case OwnershipState.OwnedByOther:
          return false;
        default:
          throw new ArgumentOutOfRangeException("ownershipState");
      }
    }

    /// <summary>
    /// Convert boolean status to ownership state, translating to Mine or NotOwned
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public OwnershipState ToEnum(bool status)
    {
      // false always becomes NotOwned, never Error or OwnedByOther.
      return status ? OwnershipState.Mine : OwnershipState.NotOwned;
    }
    #endregion IConvertsBoolToEnum<OwnershipState>
  }
}
