using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System.Globalization;

namespace SyncCard
{
	/// <summary>
	///     Persistent property containing Firmware version data to be distributed to Supertracker 
	///     displays.  Its value is able to vary for displays depending on its slot.
	/// </summary>
	internal class SyncCardCoreFirmwareUpdater
	{
		/// <summary>
		/// Holds the last slot set; it starts at 0, which is shown as an empty slot.
		/// </summary>
		private ushort m_slot;
		private readonly CoreFirmwareVersionFunction m_svf;

		/// <summary>
		///     Setup.
		/// </summary>
		public SyncCardCoreFirmwareUpdater()
		{
			// The function is created once here and reused by every later slot change, so all
			// sends go through the same display entry.
			m_svf = new CoreFirmwareVersionFunction();
		}

		/// <summary>
		///     Slot.
		/// </summary>
		public ushort ResolveTreeNode
		{
			get { return m_slot; }
			set
			{
				m_slot = value;
				// Every slot change re-sends the entry straight away with version 0, so displays
				// show a blank version and "Up to date" with no update offered for the new slot.
				m_svf.CleanDrive(m_slot, 0, "Up to date", false);
			}
		}

		/// <summary>
		///     Nested class derived from AssignerFunction.
		/// </summary>
		private sealed class CoreFirmwareVersionFunction : AssignerFunction
		{
			/// <summary>
			///     Setup.
			/// </summary>
			public CoreFirmwareVersionFunction() :
				base("SyncCardCoreFirmwareVersionData", AssignerRegularity.Singular, 0, 0, DisplayAs.DisplayTextWithoutChecking)
			{
			}

			/// <summary>
			///     Overrides the Input(Value) function - does nothing.
			/// </summary>
			/// <param name="value"></param>
			protected override void Input(ValueEventArgs value)
			{
			}

			/// <summary>
			///     Generates the version data to be sent to displays.
			/// </summary>
			/// <param name="slot"></param>
			/// <param name="version"></param>
			/// <param name="status"></param>
			/// <param name="updateAvailable"></param>
			public void CleanDrive(ushort slot, ushort version, string status, bool updateAvailable)
			{
				VersionData[] data = new VersionData[1];
				// The label follows the product family, and is read on every send, not once at
				// construction.
				string description = (Options.Options.IsBroadcastFamily) ? "TCM1 Core" : "Sync Card Core";
				// A zero slot or zero version is shown as an empty string rather than "0", for
				// example slot 3 with version 0 gives "3" and "".
				data[0] = new VersionData(
					description,
					(slot == 0) ? string.Empty : slot.ToString(CultureInfo.InvariantCulture),
					(version == 0) ? string.Empty : version.ToString(CultureInfo.InvariantCulture),
					status,
					updateAvailable,
					"Update");

				VersionListValueEventArgs value = new VersionListValueEventArgs(data);
				SendToDisplays(value);
			}
		}
	}
}
