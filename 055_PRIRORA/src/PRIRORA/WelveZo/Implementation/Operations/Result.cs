namespace PRIRORA.WelveZo.Implementation.Operations
{
	/// <summary>
	/// This enum is the list of possible results from PRIRORA Vendor operations
	/// </summary>
	public enum Result
	{
		/// <summary>
		/// None is the default value of an uninitialised Result.
		/// </summary>
		None,
		Get,
		Set,
		Update,
		/// <summary>
		/// Values after Update describe failures rather than completed operations.
		/// </summary>
		BadChecksum,
		DataAssumedCorrupt,
		UnhandledResultCode,
		UndefinedParameter,
		UnsupportedProtocolVersion,
	}
}
