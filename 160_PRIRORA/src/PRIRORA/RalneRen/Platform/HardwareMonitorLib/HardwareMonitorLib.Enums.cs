namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	/// <summary>
	/// Describes a monitoring frame operation
	/// </summary>
	public enum FrameOperation
	{
		/// <summary>
		/// Consider the minimum value over a frame.
		/// </summary>
		Min,

		/// <summary>
		/// Consider the maximum value over a frame.
		/// </summary>
		Max,

		/// <summary>
		/// Consider the mean value over a frame.
		/// </summary>
		Mean
	}

	/// <summary>
	/// Describes a notification severity
	/// </summary>
	public enum NotificationSeverity
	{
		/// <summary>
		/// The sensor data is within nominal ranges.
		/// </summary>
		Normal,

		/// <summary>
		/// The sensor data should be investigated, but control of the device does not have to end.
		/// </summary>
		Warning,

		/// <summary>
		/// The sensor data are not acceptable and control of the device must end.
		/// </summary>
		Error
	}
}
