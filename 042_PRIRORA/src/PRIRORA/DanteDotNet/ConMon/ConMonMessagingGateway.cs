using System.Diagnostics;
using DanteFacade;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// Base gateway for building and removing ConMon devices:
    /// - BuildOnlineDevice
    /// - BuildOfflineDevice
    /// - RemoveDevice(DeviceId deviceId)
    /// - RemoveDevice(ConMonDevice conMonDevice)
    /// Derived classes may react to devices being built or destroyed
    /// through the two protected handlers.
    /// </summary>
    public abstract class ConMonMessagingGateway
    {
        static readonly SeverityTraceSource SeverityTraceSource = new SeverityTraceSource("ConMonMessagingGateway");
    
        protected virtual void TraceEvent(TraceEventType eventType, string message)
        {
            SeverityTraceSource.TraceEvent(eventType, message);
        }

        /// <summary>
        /// Construct the device with deviceId and constructionArguments that stating
        /// the device name and a ConMon client.
        /// </summary>
        public abstract ConMonDevice BuildOnlineDevice(DeviceId deviceId, DeviceConstructionArguments constructionArguments);

        /// <summary>
        /// Construct the device only with constructionArguments that stating
        /// the device name and a ConMon client, without a device identifier.
        /// </summary>
        public abstract ConMonDevice BuildOfflineDevice(DeviceConstructionArguments constructionArguments);

        /// <summary>
        /// Remove the device by the given deviceId.
        /// </summary>
        public abstract bool RemoveDevice(DeviceId deviceId);

        /// <summary>
        /// Remove the device by passing the device itself.
        /// </summary>
        public abstract bool RemoveDevice(ConMonDevice conMonDevice);

        /// <summary>
        /// Called by BuildDevice while m_lock is held, after the device has been registered.
        /// </summary>
        protected virtual void HandleDeviceBuilt(ConMonDevice conMonDevice) { }

        /// <summary>
        /// Called after deregistration and outside m_lock, so an override may call back into the
        /// gateway.
        /// </summary>
        protected virtual void HandleDeviceDestroyed(ConMonDevice conMonDevice) { }
    }
}
