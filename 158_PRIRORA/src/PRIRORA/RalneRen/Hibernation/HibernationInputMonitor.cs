/*
 * Tells the base InputMonitor which network function supplies the inactivity timeout for each
 * hibernation state. Control-room builds register only Full, from a local ScreenSaverTime
 * function. Other families register Partial and Full, from separate network tile-hibernation time
 * functions.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.InputMonitor;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.Hibernation
{
    public class HibernationInputMonitor : InputMonitor<HibernationState>
    {
        public HibernationInputMonitor(InputInactivityCounter inputMonitor, HibernationSource hibernationSource)
                : base(inputMonitor, hibernationSource)
        {
            // The null check runs after the base constructor has already received the counter.
            PriroraAssert.Assert(inputMonitor != null, "HibernationInputMonitor provied null InputMonitor parameter");

            // The 'ScreenSaverTime functions are defined differently for control rooms
            if (Options.Options.IsControlRoomCoreFamily)
            {
                RegisterInputTimeFunctionForState(HibernationState.Full, new NetworkFunctionId("ScreenSaverTime", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.Local));
            }
            else
            {
                // Outside control rooms both timeouts are read from network functions rather than
                // local ones.
                RegisterInputTimeFunctionForState(HibernationState.Partial, new NetworkFunctionId("PartialTileHibernationTime", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.Network));
                RegisterInputTimeFunctionForState(HibernationState.Full, new NetworkFunctionId("FullTileHibernationTime", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.Network));
            }
        }
    }
}
