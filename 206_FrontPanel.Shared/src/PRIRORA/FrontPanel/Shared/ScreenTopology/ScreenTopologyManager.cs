using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.ScreenTopology
{
    /// <summary>
    /// The screens' duplication configuration ("ScreenDuplicationConfig", the init step that makes it): whether the
    /// console's screens show duplicates of one another.
    /// </summary>
    public class ScreenTopologyManager
    {
        public ToggleSwitchFunction Duplicated { get; } = new ToggleSwitchFunction("ScreenDuplicationConfig", AssignerRegularity.Global, 0, 0);
    }
}
