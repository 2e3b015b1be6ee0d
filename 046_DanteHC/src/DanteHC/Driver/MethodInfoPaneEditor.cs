/*
 * Exposes two fixed Id64 model identifiers as a sequence. The iterator rebuilds it on each
 * enumeration of ConnectDevice, always yielding the first id and then the second.
 */
using System.Collections.Generic;
using DanteFacade;

namespace DanteHC.Driver
{
    internal static class MethodInfoPaneEditor
    {
        private static readonly Id64 firstModelId = new Id64(new byte[] { 0, 0, 0, 0, 6, 45, 0x15, 0x11 });
        private static readonly Id64 secondModelId = new Id64(new byte[] { 0, 0, 0, 0, 6, 45, 0x93, 0x21 });

        public static IEnumerable<Id64> ConnectDevice
        {
            get
            {
                yield return firstModelId;
                yield return secondModelId;
            }
        }
    }
}
