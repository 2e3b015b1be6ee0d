namespace PRIRORA.RalneRen.Platform.PowerStatus
{
	public enum PsuStatus
	{
		/// <summary>
		/// Unknown is the first member and so the default value of an uninitialised PsuStatus.
		/// </summary>
		Unknown,
		Bad,
		Good
	};
}
