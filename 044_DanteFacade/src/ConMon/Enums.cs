namespace DanteFacade.ConMon
{
	public enum ChannelDirection : int
	{
		TX = 0,
		RX = 1,
		/// <summary>
		/// A request that reaches this client is an incoming (RX) message.
		/// </summary>
		Request = RX,
	}

	public enum ChannelType : int
	{
		Control = 0,
		Metering = 1,
		Status = 2,
		Broadcast = 3,
		Local = 4,
		Serial = 5,
		KeepAlive = 6,
		VendorBroadcast = 7,
		Monitoring = 8,
		/// <summary>
		/// 65535 marks the absence of a channel type and lies outside the 0 to 8 range of real
		/// types.
		/// </summary>
		None = 65535,
		/// <summary>
		/// Other names the WelveZo code gives the channels that carry vendor messages: the three a device's replies
		/// come on, and the ones a monitoring message goes on to all devices and to a named one.
		/// </summary>
		SignalFilterActive = Control,
		DanteSignalFilterType = VendorBroadcast,
		DanteSignalFilterHighPassFrequency = Monitoring,
		Multicast = VendorBroadcast,
		Unicast = Monitoring,
	}

	public enum ClientEvent : int
	{
		DomainChanging = 0,
		DomainChanged = 1,
		DdmConnectionChanged = 2,
		LocalConnectionChanged = 3,
		LocalReadyChanged = 4,
		RemoteReadyChanged = 5,
		MaxBodySizeChanged = 6,
	}

	public enum ClientState : int
	{
		NoConnection = 0,
		Connecting = 1,
		Connected = 2,
		ReconnectPending = 3,
	}

	public enum ConMonManagerClientConnectionState : int
	{
		Initialised = 0,
		Connecting = 1,
		Connected = 2,
	}

	public enum DeviceSampleRateMode : int
	{
		Fixed = 0,
		Reboot = 1,
		Immediate = 2,
	}

	/// <summary>
	/// This is separate from DanteFacade.RxStatus and uses other values, so the two must not be
	/// cast into each other.
	/// </summary>
	public enum RxStatus : int
	{
		None = 0,
		Preparing = 1,
		Resolved = 2,
		Unresolved = 16,
		Unicast = 17,
		Multicast = 18,
		Domain = 19,
		/// <summary>
		/// Values from 257 upward are failures; those below 257 describe resolution progress.
		/// </summary>
		CommsError = 257,
		NoConnection = 258,
		InvalidReply = 259,
		Policy = 260,
		TxNoChannel = 272,
		/// <summary>
		/// Statuses that the diagnostics name and that no native library here reports.
		/// </summary>
		Resolving = 3,
		ActiveMatch = 20,
		Subscribed = 21,
		Timeout = 273,
		ActiveMismatch = 274,
		Failed = 275,
		Underflow = 276,
		/// <summary>
		/// Other names the diagnostics give the same statuses.
		/// </summary>
		ActiveMulticast = Multicast,
		Unsubscribed = None,
		Pending = Preparing,
	}

	public enum SwitchVlanId : int
	{
		Primary = 0,
		Secondary = 1,
		User2 = 2,
		User3 = 3,
	}

	public enum SystemResetMode : int
	{
		Soft = 0,
		Factory = 1,
	}
}
