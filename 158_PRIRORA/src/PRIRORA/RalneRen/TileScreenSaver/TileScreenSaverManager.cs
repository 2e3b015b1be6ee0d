/*
 * Tile screen saver manager that defaults to Disabled and is switched on or off by the
 * TileScreenSaverEnabled function on the control room.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.RalneRen.TileScreenSaver
{
	public class TileScreenSaverManager : InputManager<TileScreenSaverState>
	{
		public TileScreenSaverManager()
			: base("TileScreenSaverState", TileScreenSaverState.Disabled)
		{
			AssignerLib.Assigner.TheAssigner.AssignByName(m_inputManagerEnabledCtrl, "TileScreenSaverEnabled", AssignerRegularity.RegularInstance, 0, 0, AssignerFunctionLocation.ControlRoom);
		}
	}
}
