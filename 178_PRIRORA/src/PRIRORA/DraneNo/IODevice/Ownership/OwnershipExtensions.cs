/*
 * Yields the ownership context of each entry in the host's DanteDeviceIO that implements IOwnable
 * and skips the other entries. The query is deferred, so the collection is read only when the
 * result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    public static class OwnershipExtensions
    {
        public static IEnumerable<IOwnershipContext> ChannelOwnershipContexts(this IHostsDanteDeviceIO deviceIOHost)
        {
            return (from IOwnable o in deviceIOHost.DanteDeviceIO.OfType<IOwnable>() select o.OwnershipContext);
        }
    }
}
