using System.ServiceModel.Channels;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.SystemStartSequencerSynergyLib
{
	/// <summary>
	/// The bindings of the synergy service, which its clients use too: TCP only, since the sequencers reach
	/// each other across machines, without size limits, since log file sections travel over it.
	/// </summary>
	internal static class SystemStartSequencerSynergyBindings
	{
		public static Binding[] GetServiceBindings()
		{
			return new[] { DefaultBindings.MakeLargeMessageTcpBinding() };
		}
	}
}
