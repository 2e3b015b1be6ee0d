using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// Whether a screen's status bar shows the time of day (else the timecode): the "StatusBarTimeIsTimeOfDay" + screen
    /// function that the status bar's time display swapper (167) assigns for the screen; a press toggles it.
    /// </summary>
    public class ScreenStatusBarTimeIsTimeOfDayFunction : ToggleSwitchFunction
    {
        public ScreenStatusBarTimeIsTimeOfDayFunction(ScreenID screenId)
            : base(nameof(LogicalLedId.StatusBarTimeIsTimeOfDay) + screenId, AssignerRegularity.Default, 0, 0)
        {
        }
    }
}
