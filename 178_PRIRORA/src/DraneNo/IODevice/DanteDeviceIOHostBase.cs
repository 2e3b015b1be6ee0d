using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Base for hosts that expose no DanteDeviceIO list.
    /// </summary>
    internal abstract class DanteDeviceIOHostBase : IHostsDanteDeviceIO
    {
        protected DanteDeviceIOHostBase()
        {
        }

        /// <summary>
        /// This property should not be used, it is only defined for conforming to the
        /// IHostsDanteDeviceIO interface.
        /// </summary>
        IEnumerable<DanteDeviceIO> IHostsDanteDeviceIO.DanteDeviceIO
        {
            // The explicit implementation throws on every read, so callers must not enumerate
            // DanteDeviceIO through the interface.
            get { throw new NotSupportedException(); }
        }
    }
}
