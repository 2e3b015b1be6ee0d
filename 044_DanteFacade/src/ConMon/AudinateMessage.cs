using System;

namespace DanteFacade.ConMon
{
    /// <summary>
    /// Builds the Audinate control and query messages that the message factories send to a
    /// device: a message type (two bytes, big-endian) followed by the message's values.
    /// </summary>
    internal static class AudinateMessage
    {
        internal const ushort InterfaceQuery = 0x1001;
        internal const ushort SwitchVlanQuery = 0x1002;
        internal const ushort SwitchVlanControl = 0x1003;
        internal const ushort ClockingQuery = 0x1004;
        internal const ushort ClockingPreferredMasterControl = 0x1005;
        internal const ushort ClockingSyncExternalControl = 0x1006;
        internal const ushort SampleRateQuery = 0x1007;
        internal const ushort SampleRateControl = 0x1008;
        internal const ushort ManufacturerVersionsQuery = 0x1009;
        internal const ushort RoutingReadyQuery = 0x100a;
        internal const ushort SystemResetControl = 0x100b;
        internal const ushort IdentifyQuery = 0x100c;

        internal static unsafe VendorId Audinate
        {
            get { return new VendorId(Module1.CONMON_VENDOR_ID_AUDINATE); }
        }

        internal static TxMessage Build(string deviceName, ushort type, string description, uint? value = null)
        {
            byte[] body = new byte[value.HasValue ? 6 : 2];
            body[0] = (byte)(type >> 8);
            body[1] = (byte)type;
            if (value.HasValue)
            {
                for (int i = 0; i < 4; ++i)
                {
                    body[2 + i] = (byte)(value.Value >> (24 - 8 * i));
                }
            }
            return new TxMessage(deviceName, Audinate, new MessagePayload(body), description);
        }
    }
}
