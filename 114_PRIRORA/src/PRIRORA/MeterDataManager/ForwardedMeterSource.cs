/*
 * Declares four named source values, numbered 0 to 3 in declaration order.
 */
namespace PRIRORA.MeterDataManager
{
    public enum ForwardedMeterSource
    {
        DspPrimary, 
        DspSecondary,
        DawControl,
        MeterDataManager
    }
}
