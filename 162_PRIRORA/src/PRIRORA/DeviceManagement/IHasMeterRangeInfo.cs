/*
 * Exposes a meter's minimum, maximum and initial levels in dB.
 */
namespace PRIRORA.DeviceManagement
{
    public interface IHasMeterRangeInfo
       {
          double MinMeterdB { get; }
          double MaxMeterdB { get; }
          double InitialMeterdB { get; }
       }
}
