/*
 * Exposes the implementer's DanteDeviceIO objects as an enumerable sequence.
 */
using System.Collections.Generic;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IHostsDanteDeviceIO
    {
        IEnumerable<DanteDeviceIO> DanteDeviceIO { get; }
    }
}
