/*
 * Returns the GroupingID to use for a given DeviceOrigin value.
 */
using PRIRORA.IODevice;
using PRIRORA.IONet.Groups;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IProvidesGroupingIds
    {
        GroupingID GetGroupingId(DeviceOrigin deviceOrigin);
    }
}
