using PRIRORA.NetworkTypes.Redundancy;

namespace AudioEngine
{
	/// <summary>
	/// Data read or written from and to the DSP flash.
	/// </summary>
	internal class DspFlashClockData
	{
		#region Construction

		public DspFlashClockData(RedundancyRank redundancyRank)
		{
			RedundancyRank = redundancyRank;
		}

		#endregion

		#region Public Members

		/// <summary>
		/// The rank is fixed at construction; every other value stays null until it has been read
		/// or set.
		/// </summary>
		public RedundancyRank RedundancyRank { get; }

		public int? ActualClockSource { get; set; }

		public int? ActualClockInput { get; set; }

		public uint? ActualClockSubInput { get; set; }

		public double? ActualSampleRate { get; set; }

		#endregion
	}
}
