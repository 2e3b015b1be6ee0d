/*
 * Tile screen saver monitor with a single timed state: On is entered once inactivity exceeds the
 * ScreenSaverTime value held on the control room.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.RalneRen.ScreenSaver
{
	public class TileScreenSaverMonitor : InputMonitor<TileScreenSaverState>
	{
		public TileScreenSaverMonitor(InputInactivityCounter inputMonitor, HibernationSource hibernationSource)
			: base(inputMonitor, hibernationSource)
		{
			RegisterInputTimeFunctionForState(TileScreenSaverState.On,
											  new NetworkFunctionId("ScreenSaverTime",
																	AssignerRegularity.RegularInstance,
																	0,
																	0,
																	AssignerFunctionLocation.ControlRoom));
		}
	}
}
