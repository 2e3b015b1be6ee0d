/*
 * Contract for showing prepare data, or a value formatted by a string generator given the last
 * prepare and a recent-movement flag.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    public interface IDisplaysLegendOrValue
    {
        void DisplayPrepareData(PrepareEventArgs args);
        void DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args, PrepareEventArgs lastPrepareArgs, bool recentlyMoved);
    }
}
