namespace PRIRORA.DeviceManagement
{
	/// <summary>
	/// A segmented meter driver for a meter with discrete segments represented by the bits of a mono LED word
	/// </summary>
	public sealed class SegmentedMeterMonoLedWord : BitfieldSegmentedMeterDriver
	{
		private readonly MonoLedWord _monoLedWord;

		/// <summary>
		/// No variable intensities are passed, so no segment is ever shown at fractional
		/// brightness.
		/// </summary>
		public SegmentedMeterMonoLedWord(double[] segmentLevels, bool reversedDisplay, MonoLedWord monoLedWord) : base(segmentLevels, reversedDisplay, null)
		{
			_monoLedWord = monoLedWord;
		}

		public override void TurnOff()
		{
			// Goes through the Word setter, so nothing is sent if the word is already 0.
			_monoLedWord.Word = 0;
		}

		protected override void SendLevelBitfield(ushort levelBitfield)
		{
			_monoLedWord.Word = levelBitfield;
		}
	}
}
