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
	internal class OutlineProvider
	{
		#region Private Fields

		private readonly BookmarkDesigner versionListHolder;
		private readonly QueueScope updateHolder;

		#endregion

		#region Constructor
		public OutlineProvider(string assignPrefix, string dspDisplayName)
		{
			this.versionListHolder = new BookmarkDesigner(assignPrefix, dspDisplayName);
			this.updateHolder = new QueueScope(assignPrefix, dspDisplayName);
		}

		#endregion

		#region Private Properties

		private BookmarkDesigner VersionListFunc
		{
			get
			{
				return this.versionListHolder;
			}
		}

		private QueueScope UpdateFunc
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
		public void ResolveTreeNode(DspSoundCardHardwareVariant hardwareVariant)
		{
			// The version line is updated before the update button for the same variant.
			this.VersionListFunc.ProcessSymbol(hardwareVariant);
			this.UpdateFunc.ProcessSymbol(hardwareVariant);
		}

		/// <summary>
		/// Asks the device item holder to query and publish its queued data
		/// </summary>
		public void PublishQueue()
		{
			// Same order as above: version list first, then update.
			this.VersionListFunc.CopyBuilder();
			this.UpdateFunc.CopyBuilder();
		}

		#endregion
	}
}
