/*
 * Bridges a Dante device driver to the RedNet ConMon protocol. The constructor reads the driver's
 * device specification once to decide whether the device speaks that protocol. Connect builds an
 * online ConMon device through the gateway when the driver has a Dante device id, or an offline
 * one otherwise, and attaches the driver as message processor. Disconnect requests the device
 * state. Both do nothing when the protocol is not implemented.
 */
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Device;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{
    public class RedNetConMonDeviceHost : ConMonDeviceHost
    {
        private DanteDeviceDriver _deviceDriver;
        public RedNetConMonDevice m_conMonDevice;
        private readonly bool m_implementsConmonProtocol;

        public RedNetConMonDeviceHost (DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert( deviceDriver != null );
            _deviceDriver = deviceDriver;
            // The value is read once here, so later changes to the driver's specification are not
            // seen.
            m_implementsConmonProtocol = GetImplementsConMonProtocol( _deviceDriver );
        }

        private static bool GetImplementsConMonProtocol (DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert( deviceDriver != null );

            return DeviceSpecificationAttribute.GetValue <bool>( deviceDriver, x => x.ImplementsRedNetConMonProtocol );
        }

        public override ConMonDevice ConMonDevice
        {
            get { return m_conMonDevice; }
        }

        public override bool DeviceImplementsConMonProtocol
        {
            get { return m_implementsConmonProtocol; }
        }

        internal override bool Connect (ConMonMessagingGateway messagingGateway, Client client)
        {
            PriroraAssert.Assert(messagingGateway != null);
            PriroraAssert.Assert(client != null);

            if (DeviceImplementsConMonProtocol == false)
            {
                // False tells the caller nothing was connected. Every other path returns true,
                // even when no RedNetConMonDevice was obtained.
                return false;
            }

            DeviceConstructionArguments deviceConstructionArguments = new DeviceConstructionArguments(_deviceDriver.Name, client, _deviceDriver);

            DanteFacade.DeviceId deviceId = _deviceDriver.DanteDeviceId;

            // A driver without a Dante device id gets an offline device, built from the
            // construction arguments alone.
            ConMonDevice builtDevice = (deviceId != null) ? messagingGateway.BuildOnlineDevice(deviceId, deviceConstructionArguments) : messagingGateway.BuildOfflineDevice(deviceConstructionArguments);
            
            // Stays null when the gateway builds some other ConMonDevice type; Disconnect
            // then dereferences null.
            m_conMonDevice = builtDevice as RedNetConMonDevice;

            if ( m_conMonDevice != null )
            {
                // If the driver does not implement IMessageProcessor, the as cast passes null.
                m_conMonDevice.SetMessageProcessor( _deviceDriver as IMessageProcessor );
            }

            return true;
        }

        internal override void Disconnect()
        {
            if (DeviceImplementsConMonProtocol == false)
            { 
                return;
            }

            // Assumes Connect has already run and produced a RedNetConMonDevice.
            m_conMonDevice.RequestDeviceState();
        }

        protected override void Dispose (bool disposing)
        {
            try
            {
                // References are cleared only when disposing explicitly. base.Dispose sits in
                // finally so that it runs even if clearing throws.
                if (disposing == true)
                {
                    _deviceDriver = null;
                    m_conMonDevice = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
