/*
 * Registers a connection with the network manager for each Dante device driver once it is
 * integrated, using the driver and the audio signal. Also offers a static helper that derives a
 * Dante terminal from a driver's host address. MEF exports one shared instance.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;


namespace PRIRORA.DraneNo.IODevice.Construction
{
    [Export(typeof(DeviceComponentBuilder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed partial class DanteConnectionFactory : DeviceComponentBuilder
    {
        /// <summary>
        /// Pairs the local network ID with port 0 and is built once, in the constructor.
        /// </summary>
        private readonly Terminal generatorID;
        public const short RemoteDeviceDantePortNumber = 0;
        private DanteConnectionFactory()
        {
            generatorID = new Terminal(NetManager.Instance.LocalId, RemoteDeviceDantePortNumber);
        }
        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            // The base handling runs before the connection is registered.
            base.HandleDeviceIntegrated(danteDeviceDriver);

            NetManager.Instance.Connections.Register(RemoveVector(danteDeviceDriver, Signals.Audio));
        }
        public static Terminal BuildDanteTerminal(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            Host host = danteDeviceDriver.NetHost;
            // A driver with no host domain is rejected with an ArgumentException rather than left
            // to fail on the address lookup.
            if(host == null)
            {
                throw new ArgumentException("Device has null host domain", "danteDeviceDriver");
            }
            return(host.Address.HostID.BuildDanteTerminal());
        }
    }
}
