/*
 * Holds enumerators over a device IO collection's inputs and outputs, obtained at construction.
 */
using System;

namespace PRIRORA.ConsoleIO
{
    using System.Collections.Generic;

    using PRIRORA.IODevice;

    public class IoEnumerators : IDisposable
    {
        public IoEnumerators(DeviceIOCollection collection)
        {
            this.Inputs = collection.Inputs.GetEnumerator();
            this.Outputs = collection.Outputs.GetEnumerator();
        }

        public IEnumerator<DeviceIO> Inputs { get; private set; }

        public IEnumerator<DeviceIO> Outputs { get; private set; }

        /// <summary>
        /// Both properties read null after this call.
        /// </summary>
        public void Dispose()
        {
            this.Inputs = null;
            this.Outputs = null;
        }
    }
}
