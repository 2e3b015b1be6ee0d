using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Automation
{
    /// <summary>
    /// The automation scene fire switch: a press of "FireScene" (the cue list menus' name, 196) raises SceneFired.
    /// </summary>
    public class FireSceneFunctions
    {
        public event EventHandler SceneFired;

        public FireSceneFunctions()
        {
            new EventTriggerSwitchAssignerFunction("FireScene", AssignerRegularity.CueList, 0, 0, new[] { "Fire" },
                () => SceneFired?.Invoke(this, EventArgs.Empty));
        }
    }
}
