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
		/// <summary>
		/// Results that the device code names and that no decoder here produces.
		/// </summary>
		TransportInUse,
		ServerTooBusy,
		SequenceError,
		DecodeError,
		Ok = -1,
		/// <summary>
		/// Other names the device code gives the same results: no result, the operation that sets states on a
		/// device, and a rejected protocol version.
		/// </summary>
		NoResult = None,
		SessionTransit = Set,
		ProtocolVersionRejected = UnsupportedProtocolVersion,
	}
}
