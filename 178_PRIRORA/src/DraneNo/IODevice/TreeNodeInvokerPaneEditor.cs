/*
 * Abstract base whose explicit IHostsDanteDeviceIO.DanteDeviceIO getter throws
 * NotSupportedException for any caller using that interface.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{
    internal abstract class TreeNodeInvokerPaneEditor : IHostsDanteDeviceIO
    {
        protected TreeNodeInvokerPaneEditor()
        {
        }

        IEnumerable<DanteDeviceIO> IHostsDanteDeviceIO.DanteDeviceIO
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
