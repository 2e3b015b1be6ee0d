using System;
using DanteFacade;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{

    public abstract class ConMonDeviceHost : DisposableObject
    {
        /// <summary>
        ///   <para>Returns the ConMon device, if there is one.</para>
        /// </summary>
        public abstract ConMonDevice ConMonDevice { get; }

        /// <summary>
        ///   <para>Connects the Host object to the ConMon device.</para>
        /// </summary>
        internal abstract bool Connect(ConMonMessagingGateway gateway, Client client);

        /// <summary>
        ///   <para>True of the device implements the ConMon protocol - not that any particular ConMon gateway connection has been recorded.</para>
        /// </summary>
        public abstract bool DeviceImplementsConMonProtocol { get; }


        /// <summary>
        /// Does nothing without a ConMon device. Ambiguity is set before the online flag, so
        /// anything that reacts to IsOnline sees the matching ambiguity.
        /// </summary>
        internal virtual void SetOnlineState(bool isOnline, bool isOnlineAmbiguous)
        {
            ConMonDevice device = this.ConMonDevice;
            if (device == null)
                return;
            device.IsOnlineAmbiguous = isOnlineAmbiguous;
            device.IsOnline = isOnline;
        }


        /// <summary>
        ///   <para>Assigns the Dante Device ID - thus instructing the implementing Ethernet device to</para>
        ///   <para>become a live Dante device!</para>
        /// </summary>
        public virtual void ApplyDeviceId(ConMonMessagingGateway conMonMessagingGateway, DeviceId danteDeviceId)
        {
            PriroraAssert.Assert(conMonMessagingGateway != null);
            PriroraAssert.Assert(danteDeviceId != null);
            // A device that does not implement ConMon is skipped without error, even though both
            // arguments were checked.
            if (!this.DeviceImplementsConMonProtocol)
                return;
            ConMonDevice?.ApplyDeviceId(danteDeviceId);
        }


        /// <summary>
        /// Returns default(T) when there is no ConMon device, so callers cannot tell that case
        /// apart from a real default result.
        /// </summary>
        internal T QueryConMonDevice<T>(Func<ConMonDevice, T> func)
        {
            PriroraAssert.Assert(func != null);
            ConMonDevice conMonDevice = this.ConMonDevice;
            if (conMonDevice == null)
                return default(T);
            return func(conMonDevice);
        }


        /// <summary>
        ///   <para>Disconnects the object from the ConMon device.</para>
        /// </summary>
        internal abstract void Disconnect();
    }
}
