/*
 * Controls for compensation gain recalibration: a recalibrate switch, a trim status LED, and
 * decrement and increment nudge switches.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasGainCompensationCalibration
    {
        LedSwitchAssignerControlViewModel CompensationGainReCal { get; }
        LedAssignerControlViewModel TrimLedStatus { get; }
        LedSwitchAssignerControlViewModel NudgeDecrement { get; }
        LedSwitchAssignerControlViewModel NudgeIncrement { get; }
    }
}
