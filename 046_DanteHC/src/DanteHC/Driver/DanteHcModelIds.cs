/*
 * Supplies the two model identifiers that DanteHcDeviceClassification.ModelIds reports; the
 * iterator yields the same two static values in the same order on each enumeration.
 */
using System.Collections.Generic;
using DanteFacade;

namespace DanteHC.Driver
{
    internal static class DanteHcModelIds
    {
        private static readonly Id64 ModelId = new Id64(new byte[] { 0, 0, 0, 0, 0x06, 0x2D, 0x15, 0x11 });
        private static readonly Id64 ModelId2 = new Id64(new byte[] { 0, 0, 0, 0, 0x06, 0x2D, 0x93, 0x21 });

        public static IEnumerable<Id64> All
        {
            get
            {
                yield return ModelId;
                yield return ModelId2;
            }
        }
    }
}
