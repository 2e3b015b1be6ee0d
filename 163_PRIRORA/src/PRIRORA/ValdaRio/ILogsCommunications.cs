/*
 * Declares the logging hooks of a communications component: one-time logger setup, notice that a
 * device connection opened or closed, and capture of raw bytes sent and received, each passing a
 * buffer together with its own byte count.
 */
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.ValdaRio
{
	public interface ILogsCommunications
	{
		/// <summary>
		/// Each SuppressMessage attribute only silences analyzer rule CA1716 for its member and has
		/// no effect at run time.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Log", Justification = "Kept original name as this code is common to other projects.")]
		void InitialiseCommsLogger();

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Open", Justification = "Kept original name as this code is common to other projects.")]
		void DeviceConnectionOpened();

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Close", Justification = "Kept original name as this code is common to other projects.")]
		void DeviceConnectionClosed();

		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Transmitted", Justification = "Kept original name as this code is common to other projects.")]
		void LogTransmittedBytes(byte[] bytes, uint numBytesWritten);

		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Received", Justification = "Kept original name as this code is common to other projects.")]
		void LogReceivedBytes(byte[] bytes, uint numBytesReceived);
	}
}
