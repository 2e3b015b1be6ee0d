/*
 * Event arguments that carry one BlacklightDeviceStatus, set only in the constructor. The private
 * setter keeps handlers from replacing it, and a null status is stored without any check.
 */
using System;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Event args with <see cref="BlacklightDeviceStatus"/> being involved.
    /// </summary>
    public class BlacklightDeviceStatusEventArgs : EventArgs
    {
        private BlacklightDeviceStatus blacklightDeviceStatus;

        public BlacklightDeviceStatusEventArgs(BlacklightDeviceStatus blacklightDeviceStatus)
        {
            BlacklightDeviceStatus = blacklightDeviceStatus;
        }

        public BlacklightDeviceStatus BlacklightDeviceStatus
        {
            get => blacklightDeviceStatus;
            private set => blacklightDeviceStatus = value;
        }
    }
}
