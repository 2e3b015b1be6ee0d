/*
 * Factory that the driver composer registers globally so the MADI Bridge driver can be created on
 * demand. It reports the classification it was given and the driver type, and builds a new
 * MadiBridgeDeviceDriver for each host and index it is asked for.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
namespace MadiBridge.Driver {
    internal class MadiBridgeDeviceDriverFactory : DeviceDriverFactory {
        private readonly PRIRORA.MadiBridge.Driver.MadiBridgeDeviceClassification _classification;

        internal MadiBridgeDeviceDriverFactory(PRIRORA.MadiBridge.Driver.MadiBridgeDeviceClassification classification) {
            this._classification = classification;
        }

        public sealed override DanteDeviceClassification DeviceClassification {
            get { return _classification; }
        }

        public sealed override Type DeviceType {
            get { return typeof(MadiBridgeDeviceDriver); }
        }

        protected sealed override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) {
            return new MadiBridgeDeviceDriver(host, indexOnHost);
        }
    }
}
