/*
 * Defines the hibernate-screens-on-timeout switch, a persisted boolean that starts False.
 * Control-room-core builds store it in a config memento file and other builds in console storage.
 * Changes touch no hardware.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace RalneRen
{
	//============================================================================
	// Hibernate Screens Enabled - TimeOut - Admin Main Menu Function Control
	//============================================================================
	internal class HibernateScreensEnabledFunction : BoolGenericFunction
	{
		/// <summary>
		/// Unlike InputManagerEnabledFunction, this constructor fixes the legends itself instead of
		/// taking them as a parameter.
		/// </summary>
		public HibernateScreensEnabledFunction(string name, AssignerRegularity regularity, int regular, int index, FileStorageFileId fileId)
			: base(BoolValueEventArgs.False, false)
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
				   new[] { "HibS", "HibScr", "Hibernate screens" },
				   this),
			   genericStorage,
			   new NoGenericGrouping(this));
		}

		protected override void UpdateHardware()
		{
			//Do nothing
		}
	}
}
