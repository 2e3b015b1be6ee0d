namespace UIFramework.Assigner
{
	/// <summary>
	/// Progress for Client Update Helper updates
	/// </summary>
	internal struct ClientHelperProgress
	{
		/// <summary>
		/// If an update is in progress
		/// </summary>
		public bool UpdateInProgress { get; private set; }

		/// <summary>
		/// Progress percentage (0 - 100)
		/// </summary>
		public int ProgressPercentage { get; private set; }

		/// <summary>
		/// Progress message
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Progress constructor
		/// </summary>
		/// <param name="inProgress">Update in progress?</param>
		/// <param name="progressPercent">Progress percentage</param>
		/// <param name="message">Progress message</param>
		public ClientHelperProgress(bool inProgress, int progressPercent, string message) : this()
		{
			// No range check is done here, so nothing enforces the 0 to 100 range on
			// ProgressPercentage; callers must keep it.
			UpdateInProgress = inProgress;
			ProgressPercentage = progressPercent;
			Message = message;
		}
	}
}
