using System;
using System.ServiceModel;

namespace PRIRORA.SystemStartSequencerSynergyLib
{
	/// <summary>
	/// Receives the callbacks of one remote synergy service for the client with the given connection ID.
	/// </summary>
	[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	internal class SystemStartSequencerSynergyCallback : ISystemStartSequencerSynergyCallback
	{
		/// <summary>
		/// The version of this callback interface.
		/// </summary>
		private const int CallbackInterfaceVersion = 1;

		private readonly Guid m_guid;

		public SystemStartSequencerSynergyCallback(Guid guid)
		{
			m_guid = guid;
		}

		/// <summary>
		/// The exit progress a remote reported, with the connection ID of the client it reached.
		/// </summary>
		public class ExitProgressEventArgs : EventArgs
		{
			public ExitProgressEventArgs(Guid guid, int progress)
			{
				Guid = guid;
				Progress = progress;
			}

			public Guid Guid { get; }

			public int Progress { get; }
		}

		public event EventHandler<ExitProgressEventArgs> ExitProgressUpdate;

		public void ReturnExitProgress(int progress)
		{
			ExitProgressUpdate?.Invoke(this, new ExitProgressEventArgs(m_guid, progress));
		}

		public int CallbackVersion()
		{
			return CallbackInterfaceVersion;
		}
	}
}
