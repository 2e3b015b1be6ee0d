namespace DanteFacade.Routing
{
	/// <summary>
	/// These are ordinals rather than bit masks; the first six match DeviceComponentId one for one.
	/// </summary>
	public enum DeviceChangeFlag : int
	{
		TxChannels = 0,
		RxChannels = 1,
		TxLabels = 2,
		TxFlows = 3,
		RxFlows = 4,
		Properties = 5,
		Name = 6,
		State = 7,
		Stale = 8,
		Status = 9,
		Addresses = 10,
		RxFlowError = 11,
		RxFlowEarlyPackets = 12,
		RxFlowLatePackets = 13,
		RxFlowDroppedPackets = 14,
		RxFlowOutOfOrderPackets = 15,
		RxFlowLatency = 16,
	}

	public enum DeviceComponentId : int
	{
		TxChannels = 0,
		RxChannels = 1,
		TxLabels = 2,
		TxFlows = 3,
		RxFlows = 4,
		Properties = 5,
	}

	public enum DeviceState : int
	{
		/// <summary>
		/// Closed and the states below it are negative; the others run upward from Deleting to Active.
		/// </summary>
		Closed = -1,
		Deleting = 0,
		Error = 1,
		Resolving = 2,
		Resolved = 3,
		Querying = 4,
		Active = 5,
		/// <summary>
		/// States that the routing device's handlers name and that no native library here reports; being below
		/// Active, none of them counts as ready.
		/// </summary>
		Opened = -2,
		Unknown = -3,
		Offline = -4,
		Online = -5,
		Rebooting = -6,
		Restarting = -7,
		WaitingForReboot = -8,
		/// <summary>
		/// Ready is Active: the device is up and takes requests.
		/// </summary>
		Ready = Active,
	}
}
