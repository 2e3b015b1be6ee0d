using System;

namespace PRIRORA.ProjectLib
{
	/// <summary>
	/// Exception that is thrown when a sub-system cannot complete a request
	/// This is thrown instead of MessageBox.Show so automated tests can capture failures
	/// </summary>
	[Serializable]
	public class WorkRequestErrorException : Exception
	{
		/// <summary>
		/// Thrown so callers and automated tests see the failure as an exception rather than a
		/// dialog.
		/// </summary>
		public WorkRequestErrorException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public WorkRequestErrorException(string message) : base(message)
		{
		}
	}
}
