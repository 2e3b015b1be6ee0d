using System;
using PRIRORA.NetworkTypes;
namespace PRIRORA.ProjectLib
{
	/// <summary>
	/// Provides all the details about the client application that are available at connection time.
	/// </summary>
	[Serializable]
	public class ClientDetails
	{
		/// <summary>
		/// Marks a process id that was not known at connection time; real ids are never negative,
		/// so -1 cannot collide with one.
		/// </summary>
		public const int UnknownProcessId = -1;

		/// <summary>
		/// Fills every string with empty text rather than null so ToString and callers need no null
		/// checks; Type and NetworkIndex keep their default zero values.
		/// </summary>
		protected ClientDetails()
		{
			NetworkGroup = "";
			MachineName = "";
			MacAddress = "";
			ProcessId = UnknownProcessId;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ClientDetails(ComponentType appType, string machineName, string networkGroup, uint networkIndex, int processId = -1)
		{
			Type = appType;
			MachineName = machineName;
			NetworkGroup = networkGroup;
			NetworkIndex = networkIndex;
			ProcessId = processId;
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		public ClientDetails(ClientDetails other)
		{
			Type = other.Type;
			MachineName = other.MachineName;
			MacAddress = other.MacAddress;
			NetworkGroup = other.NetworkGroup;
			NetworkIndex = other.NetworkIndex;
			ProcessId = other.ProcessId;
		}

		/// <summary>
		/// Gets or sets the client application type.
		///This will be determined by the application being used.
		///It does not refer to a actual executable type or project type.
		/// </summary>
		/// <value>The Type.</value>
		public ComponentType Type { get; set; }

		/// <summary>
		/// Gets or sets the name of the machine the client is running on.
		/// </summary>
		/// <value>The machine name.</value>
		public string MachineName { get; set; }

		/// <summary>
		/// Gets or sets the mac address.
		/// </summary>
		/// <value>The mac address.</value>
		public string MacAddress { get; set; }

		/// <summary>
		/// Gets or sets the process identifier of the application.
		/// </summary>
		/// <value>The process identifier.</value>
		public int ProcessId { get; set; }

		/// <summary>
		/// Gets or sets the network index.
		/// </summary>
		/// <value>The network index.</value>
		public uint NetworkIndex { get; set; }

		/// <summary>
		/// Gets or sets the name of the network group.
		/// </summary>
		/// <value>The name of the network group.</value>
		public string NetworkGroup { get; set; }

		#region Overrides

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
		public override string ToString()
		{
			// MacAddress and ProcessId are left out, e.g. "PC1:Editor NetGp=Lab NetIdx=3" for two
			// clients that differ only in process.
			return String.Format("{0}:{1} NetGp={2} NetIdx={3}", MachineName, Type, NetworkGroup, NetworkIndex);
		}

		#endregion
	}
}
