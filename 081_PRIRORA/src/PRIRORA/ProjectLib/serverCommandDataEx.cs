using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
	/// <summary>
	/// Extension methods for <see cref="ServerCommandData"/>
	/// </summary>
	public static class ServerCommandDataEx
	{
		/// <summary>
		///     Get <see cref="PRIRORA.NetworkTypes.ClientParticipantData"/> items associated with <see cref="ServerCommandData.TargetClientDetails"/>
		/// </summary>
		public static List<ClientParticipantData> GetParticipantData(this ServerCommandData data)
		{
			// NetworkIndex is cast from uint to int. Values above int.MaxValue would become
			// negative in unchecked context.
			return data.TargetClientDetails.Select(appInfo => new ClientParticipantData
							   {
								AppComponentType = appInfo.Type,
								Index = (int)appInfo.NetworkIndex,
								IpAddress = appInfo.IpAddress,
								NetworkGroupName = appInfo.NetworkGroup,
								MachineName = appInfo.MachineName,
							   }).ToList();
		}
	}
}
