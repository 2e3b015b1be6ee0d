using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Automation
{
    /// <summary>The front panel's automation switches: automation enabled (on at start).</summary>
    public static class AutomationGenericFunctionManager
    {
        public static ToggleSwitchFunction AutomationEnabled { get; private set; }

        public static void MakeFunctions()
        {
            AutomationEnabled = new ToggleSwitchFunction("Automation.Enabled", AssignerRegularity.Global, 0, 0, initialState: true);
        }
    }
}
