/*
 * Exposes a fixed three-byte vendor identifier and builds a new VendorId on every read.
 */
using DanteFacade.ConMon;

namespace PRIRORA.WelveZo.Implementation
{
    public static class Constants
    {
        public static VendorId PriroraVendorId => new VendorId(new byte[]
        {
            83, 83, 76
        });
    }
}
