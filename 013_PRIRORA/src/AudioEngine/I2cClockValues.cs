/*
 * Holds the clock values reported by the i2c subcommands, with -1 marking a value that has not
 * been reported; each Has property tests its value against that marker.
 */
namespace AudioEngine
{
	/// <summary>
	/// Values as reported by the i2c subcommands.
	/// </summary>
	internal class I2cClockValues
	{
		#region Private Members

		/// <summary>
		/// The marker value -1. A value that is really reported as -1 cannot be told apart from one
		/// that was never set.
		/// </summary>
		private const int NotSet = -1;

		#endregion

		#region Public Members

		public int ClockSource { get; set; } =
			NotSet;

		public int ClockMadiInput { get; set; } =
			NotSet;

		public int ClockBlacklightInput { get; set; } =
			NotSet;

		public int ClockOcpInput { get; set; } =
			NotSet;

		public int ClockVideoFormat { get; set; } =
			NotSet;

		public int MadiOnBlacklightInput { get; set; } =
			NotSet;

		#endregion

		#region Convenience Members

		/// <summary>
		/// Each Has property is true exactly when its value differs from -1; for example,
		/// ClockSource 0 gives true.
		/// </summary>
		public bool HasClockSource =>
			ClockSource != NotSet;

		public bool HasClockMadiInput =>
			ClockMadiInput != NotSet;

		public bool HasClockBlacklightInput =>
			ClockBlacklightInput != NotSet;

		public bool HasClockOcpInput =>
			ClockOcpInput != NotSet;

		public bool HasClockVideoFormat =>
			ClockVideoFormat != NotSet;

		public bool HasMadiOnBlacklightInput =>
			MadiOnBlacklightInput != NotSet;

		#endregion
	}
}
