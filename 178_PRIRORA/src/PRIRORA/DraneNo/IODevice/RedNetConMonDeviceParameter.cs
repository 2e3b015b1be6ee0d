/*
 * Declares an empty RedNet ConMon device parameter type with no members.
 */
namespace PRIRORA.DraneNo.IODevice
{
    public class RedNetConMonDeviceParameter
    {
    }
}
