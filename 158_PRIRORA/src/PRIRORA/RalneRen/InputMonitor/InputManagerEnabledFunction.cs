/*
 * Defines a persisted on/off switch that starts True. Control-room-core builds keep its value in a
 * config memento file and other builds in console storage. Changing it touches no hardware.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.InputMonitor
{
	/// <summary>
	/// Function for Admin configuration and enabling of Input Monitors
	/// </summary>
	public class InputManagerEnabledFunction : BoolGenericFunction
	{
		/// <summary>
		/// Used for the TileScreenSaverEnabled switch, which TileScreenSaverManager binds by name
		/// to its user-enable control.
		/// </summary>
		public InputManagerEnabledFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, FileStorageFileId fileId)
			: base(BoolValueEventArgs.True, false)
		{
			GenericStorage genericStorage;

			if (Options.Options.IsControlRoomCoreFamily)
			{
				genericStorage = new MementoFileStorageGenericStorage(this,
																	 fileId,
																	 FileStorageCategory.Config,
																	 false);
			}
			else
			{
				genericStorage = new ConsoleStorageGenericStorage(this);
			}
			
			SetFunctions(
				new SwitchGenericAssignerFunction(
					name,
					regularity,
					regular,
					index,
					legends,
					this),
				genericStorage,
				new NoGenericGrouping(this));
		}

		protected override void UpdateHardware()
		{
			// no hw update
		}
	}
}
