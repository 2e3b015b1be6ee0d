/*
 * Manages hibernation state starting from None, and binds its enable control by platform family.
 * Control rooms use the local TileScreenSaverEnabled function, broadcast builds use the
 * edge-triggered local LedOn function, and other families bind nothing.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.RalneRen.Hibernation
{
    public class SurfaceHibernationManager : InputManager<HibernationState>
    {
        public SurfaceHibernationManager()
                : base("HibernationState", HibernationState.None)
        {
            // The 'TileScreenSaver' function is defined differently for control rooms
            if (Options.Options.IsControlRoomCoreFamily)
            {
                AssignerLib.Assigner.TheAssigner.AssignByName(m_inputManagerEnabledCtrl, "TileScreenSaverEnabled",
                    AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.Local);
            }
            // Only for the broadcast platform
            else if (Options.Options.IsBroadcastFamily)
            {
                // This binding is edge-triggered, unlike the continuous control-room binding.
                AssignerLib.Assigner.TheAssigner.AssignByName(m_inputManagerEnabledCtrl, "LedOn",
                    AssignerRegularity.EdgeTriggered, 0, 0, AssignerFunctionLocation.Local);
            }
        }
    }
}
