using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.LocationConstants
{
    /// <summary>
    /// Where the control tiles' functions are found, as the main screen's tile groups (026) name them: on the front
    /// panel, in the tile's state machine, and at the active DSP (the processor's own functions).
    /// </summary>
    public static class TileAssignerFunctionLocations
    {
        public const AssignerFunctionLocation FrontPanel = AssignerFunctionLocation.FrontPanel;
        public const AssignerFunctionLocation StateMachine = AssignerFunctionLocation.StateMachine;
        public const AssignerFunctionLocation Ah = AssignerFunctionLocation.Ah;
    }
}
