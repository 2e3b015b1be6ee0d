using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.SystemStartSequencerSynergyLib
{
	/// <summary>
	/// Callback interface for status callbacks from server.
	/// </summary>
	[ServiceContract]
	internal interface ISystemStartSequencerSynergyCallback
	{
		/// <summary>
		/// Returns exit progress.
		/// </summary>
		/// <param name="progress"> The progress.  </param>
		[OperationContract(IsOneWay = true)]
		void ReturnExitProgress(int progress);

		/// <summary>
		/// Requests a callback function version.
		/// </summary>
		[OperationContract]
		int CallbackVersion();
	}


	/// <summary>
	/// Server interface for client calls to server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required,
		Namespace = "http://PrivoLin.example",
		Name = "SystemStartSequencerServiceContract",
		CallbackContract = typeof(ISystemStartSequencerSynergyCallback))]
	internal interface ISystemStartSequencerSynergyService : IKeepAlive
	{
		/// <summary>
		/// Register subscriber identification with server.
		/// </summary>
		/// <param name="synergyRemote"> Packet indentifying connected subscriber.  </param>
		[OperationContract(IsInitiating = true)]
		int Subscribe(SynergyRemoteIdentification synergyRemote);

		/// <summary>
		/// Calls to request server identification.
		/// </summary>
		[OperationContract(IsInitiating = false)]
		SynergyServerIdentification ServerInfo();

		/// <summary>
		/// Calls to request server exit.
		/// </summary>
		/// <param name="shutdown">Whether to shutdown rather than just exit.  </param>
		[OperationContract(IsInitiating = false, IsOneWay = true)]
		void RequestExit(bool shutdown);

		/// <summary>
		/// Calls to request server log stackdump.
		/// </summary>
		[OperationContract(IsInitiating = false)]
		void RequestStackDump();

		/// <summary>
		/// Calls to request network group details from server.
		/// </summary>
		[OperationContract(IsInitiating = false)]
		SynergyRemoteNetworkGroupInfo RequestNetworkGroupInfo();

		/// <summary>
		/// Calls to request machine details from server.
		/// </summary>
		[OperationContract(IsInitiating = false)]
		SynergyRemoteMachineInfo RequestMachineInfo();

		/// <summary>
		/// Calls to request next log file info from server.
		/// </summary>
		[OperationContract(IsInitiating = false)]
		SynergyRemoteLogFileInfo RequestNextLogInfo(IEnumerable<string> ignoreFileList = null);

		/// <summary>
		///  Calls to request next log file section from server.
		/// </summary>
		/// <param name="filename"> The filename. </param>
		/// <param name="index"> File section index. </param>
		/// <param name="length"> File section length. </param>
		[OperationContract(IsInitiating = false)]
		SynergyRemoteLogFileSection RequestNextLogSection(string filename, long index, long length);

		/// <summary>
		/// Calls to report that logs have been saved.
		/// </summary>
		/// <param name="filename"> The filename. </param>
		[OperationContract(IsInitiating = false)]
		void ReportSavedLog(string filename);

		/// <summary>
		/// Calls to request the server SSS version
		/// </summary>
		/// <returns> The server version </returns>
		[OperationContract(IsInitiating = false)]
		int Version();
	}


}
