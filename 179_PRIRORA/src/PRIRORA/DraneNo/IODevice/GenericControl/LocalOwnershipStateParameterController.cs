/*
 * Binds a LocalOwnershipStateGenericFunction to an ownership-state parameter through the generic
 * bool-to-enum controller, adding no behaviour of its own.
 */
using PRIRORA.IONet.GenericControl;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
  /// <summary>
  /// Manage the local ownership state parameter.
  /// </summary>
  public class LocalOwnershipStateParameterController : BoolToEnumParameterController<OwnershipState>
  {
    public LocalOwnershipStateParameterController(LocalOwnershipStateGenericFunction function) : base(function)
    {
    }
  }
}
