namespace DanteFacade.Domains
{
	/// <summary>
	/// Values 3 and 4 are unused, so numbers taken from native code must keep these exact values.
	/// </summary>
	public enum DomainHandlerState : int
	{
		Disabled = 0,
		Discovering = 1,
		Disconnected = 2,
		Connecting = 5,
		Connected = 6,
		Error = 7,
		/// <summary>
		/// Not a native state, so no handler reports it; DraneNo's domain state machine names it.
		/// </summary>
		NotSet = -1,
	}
}
