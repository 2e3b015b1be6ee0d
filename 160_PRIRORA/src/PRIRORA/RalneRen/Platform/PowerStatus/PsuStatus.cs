namespace PRIRORA.RalneRen.Platform.PowerStatus
{
	public enum PsuStatus
	{
		/// <summary>
		/// Unknown is the first member and so the default value of an uninitialised PsuStatus.
		/// </summary>
		Unknown,
		Bad,
		Good,
		// The broadcast tiles (193) report a supply as fitted (powered) or without power.
		FITTED = Good,
		NO_POWER = Bad,
	};
}
