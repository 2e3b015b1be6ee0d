using System;
using System.Runtime.Serialization;

namespace PRIRORA.SystemStartSequencerSynergyLib
{
	/// <summary>
	/// Identifies a subscriber (another machine's start sequencer) to the synergy service.
	/// </summary>
	[DataContract]
	public class SynergyRemoteIdentification
	{
		/// <summary>The subscriber's connection ID, under which its exit progress is returned.</summary>
		[DataMember]
		public Guid Guid { get; set; }

		[DataMember]
		public string MachineName { get; set; }
	}

	/// <summary>
	/// Identifies the synergy service's machine.
	/// </summary>
	[DataContract]
	public class SynergyServerIdentification
	{
		[DataMember]
		public string MachineName { get; set; }
	}

	/// <summary>
	/// The server machine's place in its network group: its rank (as a number) and its network index.
	/// </summary>
	[DataContract]
	public class SynergyRemoteNetworkGroupInfo
	{
		[DataMember]
		public int MachineRank { get; set; }

		[DataMember]
		public int NetworkIndex { get; set; }
	}

	/// <summary>
	/// The server's machine.
	/// </summary>
	[DataContract]
	public class SynergyRemoteMachineInfo
	{
		[DataMember]
		public string MachineName { get; set; }
	}

	/// <summary>
	/// The next log file the server offers.
	/// </summary>
	[DataContract]
	public class SynergyRemoteLogFileInfo
	{
		[DataMember]
		public string FileName { get; set; }

		[DataMember]
		public long FileLength { get; set; }
	}

	/// <summary>
	/// A section of a log file: the bytes from Index on.
	/// </summary>
	[DataContract]
	public class SynergyRemoteLogFileSection
	{
		[DataMember]
		public long Index { get; set; }

		[DataMember]
		public byte[] Data { get; set; }
	}

	/// <summary>
	/// A whole log file fetched from a remote, section by section.
	/// </summary>
	public class SynergyRemoteLogFile
	{
		public string FileName { get; set; }

		public long FileLength { get; set; }

		public byte[] FileData { get; set; }
	}
}
