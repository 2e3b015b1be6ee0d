namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
	/// <summary>
	/// Describes existing screen types
	/// </summary>
	public enum ScreenType
	{
		/// <summary>
		/// Main screen
		/// </summary>
		Main,

		/// <summary>
		/// Overview screen
		/// </summary>
		Overview,
		// Named by the graphics assigner (092).
		PopUp,
		// The broadcast tile manager (193) names the two screens of its layout primary and secondary.
		Primary = Main,
		Secondary = Overview,
	}
}
