/*
 * Exposes an Io domain value and an array of Component domains.
 */
using PRIRORA.IONet.Domains;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public interface IProvidesChannelDomains
    {
        Io Io { get; }
        Component[] Components { get; }
    }
}
