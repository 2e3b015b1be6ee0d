/*
 * Gives the base factory the Generic classification and the GenericDevice type, and builds
 * GenericDevice drivers on request. The classification passed to the constructor is returned
 * unchanged by DeviceClassification.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

// ReSharper disable once CheckNamespace
namespace GenericDanteDevice
{
    internal class GenericDeviceFactory : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification classification;

        internal GenericDeviceFactory(GenericDeviceClassification classification)
        {
            this.classification = classification;
        }

        public override DanteDeviceClassification DeviceClassification
        {
            get
            {
                return classification;
            }
        }

        public override Type DeviceType
        {
            get
            {
                return typeof(GenericDevice);
            }
        }

        /// <summary>
        /// Each call builds a new driver for the given host and index; the GenericDevice
        /// constructor asserts that host is not null.
        /// </summary>
        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            return new GenericDevice(host, indexOnHost);
        }
    }
}
