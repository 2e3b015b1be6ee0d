using System.Linq;
using PRIRORA.AudioEngineLib;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	/// <summary>
	/// Holds the version list and update device item holders for DSP firmware update.
	/// </summary>
	internal class BrooklynSoftwareExporter
	{
		#region Private Fields

		private readonly BrooklynSoftware versionListHolder;
		private readonly BrooklynSoftwareUpdateFunction updateHolder;

		#endregion

		#region Constructor
		public BrooklynSoftwareExporter(string assignPrefix, string dspDisplayName)
		{
			this.versionListHolder = new BrooklynSoftware(assignPrefix, dspDisplayName);
			this.updateHolder = new BrooklynSoftwareUpdateFunction(assignPrefix, dspDisplayName);
		}

		#endregion

		#region Private Properties

		private BrooklynSoftware VersionListFunc
		{
			get
			{
				return this.versionListHolder;
			}
		}

		private BrooklynSoftwareUpdateFunction UpdateFunc
		{
			get
			{
				return this.updateHolder;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Receives a notification from the DSP of the variant of sound card that is installed.
		/// The appropriate firmware update device item holder sends updated status event.
		/// </summary>
		public void SetHardwareVariant(DspSoundCardHardwareVariant hardwareVariant)
		{
			// The version line is updated before the update button for the same variant.
			this.VersionListFunc.UpdateVersion(hardwareVariant);
			this.UpdateFunc.SetHardwareVariant(hardwareVariant);
		}

		/// <summary>
		/// Asks the device item holder to query and publish its queued data
		/// </summary>
		public void PublishStatus()
		{
			// Same order as above: version list first, then update.
			this.VersionListFunc.ForceVersionListPush();
			this.UpdateFunc.ClearFileToExport();
		}

		#endregion
	}
}
