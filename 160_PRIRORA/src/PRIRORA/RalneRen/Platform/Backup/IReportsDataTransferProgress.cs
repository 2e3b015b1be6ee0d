namespace PRIRORA.RalneRen.Platform.Backup
{
	/// <summary>
	/// An interface for reporting progress e.g. to the UI
	/// </summary>
	public interface IReportsDataTransferProgress
	{
		/// <summary>
		/// Obtain a handle with which to report progress
		/// </summary>
		/// <param name="message">Information to report concerning the purpose of the progress</param>
		/// <returns>A new progress reporter handle</returns>
		object ObtainProgressReporter(string message);

		/// <summary>
		/// Report progress
		/// </summary>
		/// <param name="progressReporterHandle">The progress reporter handle</param>
		/// <param name="progressFraction">A number in the range [0.0, 1.0]</param>
		/// <param name="message">Information to report concerning the progress</param>
		void ReportProgress(object progressReporterHandle, float progressFraction, string message);

		/// <summary>
		/// Release a progress reporter obtained by ObtainProgressReporter
		/// </summary>
		/// <param name="progressReporterHandle">The progress reporter handle to release</param>
		void ReleaseProgressReporter(object progressReporterHandle);

		/// <summary>
		/// Report a status message
		/// </summary>
		/// <param name="message">The status message</param>
		void ReportStatus(string message);
	}
}
