using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using ProtoBuf;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Data to build a new instance of <see cref="ProxyClient"/>
    /// </summary>
	[DataContract, ProtoContract]
    public class ClientSubscriptionData
    {
		/// <summary>
		/// The type associated with the client to support
		/// </summary>
		[DataMember, ProtoMember(1)]
		public ComponentType AppType { get; set; }

		/// <summary>
		/// The MAC address of the client's PC
		/// </summary>
		[DataMember, ProtoMember(2)]
		public string MacAddr { get; set; }

	    /// <summary>
		/// The IP address of the client's host machine
	    /// </summary>
		[DataMember, ProtoMember(3)]
		public string IpAddr { get; set; }

		/// <summary>
		/// The name of the client's PC
		/// </summary>
		[DataMember, ProtoMember(4)]
		public string MachineName { get; set; }

		/// <summary>
		/// The process ID of the process hosting the client.
		/// </summary>
		[DataMember, ProtoMember(5)]
		public int ProcessId { get; set; }

		/// <summary>
		/// The index associated with the client instance
		/// </summary>
		[DataMember, Obsolete]
		public int Index { get; set; }

	    /// <summary>
	    /// Project version of the client, which is returned from <see cref="UtilsLib.UI.Version.versionNumber"/>
	    /// </summary>
	    //Added v0.52
	    [DataMember, ProtoMember(6)]
	    public int Version { get; set; }

		/// <summary>
		/// The network group that was specified when the client registered. Will name a network that is routable
		/// from the server's network group
		/// </summary>
		[DataMember, ProtoMember(7)]
		public string NetworkGroup { get; set; }

        //Added 2039:
	    /// <summary>
	    /// The network index that was specified when the client registered. 
	    /// </summary>
	    [DataMember, ProtoMember(8)]
	    public uint NetworkIndex { get; set; }
    }
}
