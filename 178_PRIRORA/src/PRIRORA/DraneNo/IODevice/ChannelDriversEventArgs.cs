/*
 * Event arguments that carry an array of DanteDeviceIO channel drivers. The array reference is
 * stored as passed, so receivers share the sender's instance.
 */
using System;

namespace PRIRORA.DraneNo.IODevice
{

    public sealed class ChannelDriversEventArgs : EventArgs
    {

        private readonly DanteDeviceIO[] channelDrivers;


        public ChannelDriversEventArgs(DanteDeviceIO[] channelDrivers)
        {
            this.channelDrivers = channelDrivers;
        }


        public DanteDeviceIO[] ChannelDrivers
        {
            get { return this.channelDrivers; }
        }
    }
}
