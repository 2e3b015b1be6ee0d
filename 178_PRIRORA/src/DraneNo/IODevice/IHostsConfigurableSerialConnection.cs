/*
 * Extends the serial connection host with settable address and port, a SerialConnection property
 * and a read-only debug string.
 */
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{
    internal interface IHostsConfigurableSerialConnection : IHostsSerialConnection
    {
        SerialConnection ProcessSescConfigReport { get; }
        string ConnectionAddress { get; set; }
        int ConnectionPort { get; set; }
        string ConnectionAllowedDebugString { get; }
    }
}
