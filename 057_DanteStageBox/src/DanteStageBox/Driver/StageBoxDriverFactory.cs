/*
 * Base for driver factories in which the generic argument fixes the reported device type and the
 * constructor fixes the classification. Creating a device bundles the host and index into a
 * construction-args object and hands it to the derived class's ResolveTreeNode.
 */
using System;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteStageBox.Driver
{
    internal abstract class StageBoxDriverFactory<T0> : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification danteDeviceClassification;

        protected StageBoxDriverFactory(DanteDeviceClassification danteDeviceClassification)
        {
            this.danteDeviceClassification = danteDeviceClassification;
        }

        public sealed override DanteDeviceClassification DeviceClassification => danteDeviceClassification;

        public sealed override Type DeviceType => typeof(T0);

        protected abstract DeviceDriverBase ResolveTreeNode(DeviceDriverConstructionArgs deviceDriverConstructionArgs);

        /// <summary>
        /// Sealed, so every subclass builds drivers only through ResolveTreeNode, and the host and
        /// index reach it unchanged.
        /// </summary>
        protected sealed override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            return ResolveTreeNode(new DeviceDriverConstructionArgs(host, indexOnHost));
        }
    }
}
