using System.Runtime.Serialization.Formatters;
using System.ServiceModel;

using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.SnmpService
{
	/// <summary>
	/// Callback object the client hands to its duplex connection; reports contract version 1.
	/// </summary>
	public class SnmpClientCallbackHandler :
		KeepAliveService, ISnmpServiceCallback
	{
		public SnmpClientCallbackHandler()
		{
		}

		public int SnmpCallbackVersion()
		{
			return CurrentVersion;
		}

		private const int CurrentVersion = 1;
	}
}
