using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkConnectedClientManagerLib;

namespace PRIRORA.SystemStartSequencerSynergyLib
{
	/// <summary>
	/// A client of the synergy service of one remote sequencer, connected at construction. Its callbacks
	/// arrive on <see cref="Callback"/>, tagged with the client's connection ID (<see cref="Guid"/>).
	/// </summary>
	internal class SystemStartSequencerSynergyClient : ManagedClient<ISystemStartSequencerSynergyService>
	{
		/// <summary>
		/// The longest section of a log file asked for in one call.
		/// </summary>
		private const long LogSectionLength = 1024 * 1024;

		public SystemStartSequencerSynergyClient(Uri endpointUri)
			: base(false, SystemStartSequencerSynergyBindings.GetServiceBindings())
		{
			IpAddress = endpointUri.Host;
			Callback = new SystemStartSequencerSynergyCallback(Guid);
			Open(endpointUri);
		}

		/// <summary>
		/// The connection ID.
		/// </summary>
		public Guid Guid { get; } = Guid.NewGuid();

		/// <summary>
		/// The address of the remote sequencer.
		/// </summary>
		public string IpAddress { get; }

		public SystemStartSequencerSynergyCallback Callback { get; }

		public bool IsConnected => Connected();

		public void Close()
		{
			CloseChannel();
		}

		/// <summary>
		/// Subscribes with the remote sequencer.
		/// </summary>
		/// <returns>0 when subscribed, else non-zero.</returns>
		public int RegisterWithServer()
		{
			try
			{
				if (!Connected())
				{
					return -1;
				}
				return Client.Subscribe(new SynergyRemoteIdentification { Guid = Guid, MachineName = Environment.MachineName });
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, "RegisterWithServer: {0} failed: {1}", Endpoint, e.Message);
				return -1;
			}
		}

		public int Version() => Client.Version();

		public SynergyRemoteNetworkGroupInfo RequestNetworkGroupInfo() => Client.RequestNetworkGroupInfo();

		public SynergyRemoteMachineInfo RequestMachineInfo() => Client.RequestMachineInfo();

		public void RequestServerExit(bool shutdown) => Client.RequestExit(shutdown);

		public void RequestServerStackDump() => Client.RequestStackDump();

		public void ReportSavedLog(string filename) => Client.ReportSavedLog(filename);

		/// <summary>
		/// Fetches the next log the remote offers, section by section; null when it offers no more. A log
		/// that cannot be read whole is skipped.
		/// </summary>
		/// <param name="ignoreFileList">The logs not to send (already held), or null.</param>
		public SynergyRemoteLogFile RequestNextLog(IEnumerable<string> ignoreFileList)
		{
			List<string> ignored = ignoreFileList?.ToList();
			SynergyRemoteLogFileInfo info;
			while ((info = Client.RequestNextLogInfo(ignored)) != null)
			{
				var data = new byte[info.FileLength];
				long index = 0;
				SynergyRemoteLogFileSection section;
				while (index < info.FileLength &&
					   (section = Client.RequestNextLogSection(info.FileName, index, Math.Min(LogSectionLength, info.FileLength - index))) != null &&
					   section.Data.Length > 0)
				{
					Array.Copy(section.Data, 0, data, index, section.Data.Length);
					index += section.Data.Length;
				}
				if (index == info.FileLength)
				{
					return new SynergyRemoteLogFile { FileName = info.FileName, FileLength = info.FileLength, FileData = data };
				}
				s_trace.TraceEvent(TraceEventType.Warning, 0, "RequestNextLog: {0} from {1} ended after {2} of {3} bytes", info.FileName, Endpoint, index, info.FileLength);
			}
			return null;
		}

		protected override ChannelFactory<ISystemStartSequencerSynergyService> CreateFactory(Binding binding, EndpointAddress address)
		{
			return new DuplexChannelFactory<ISystemStartSequencerSynergyService>(new InstanceContext(Callback), binding, address);
		}
	}
}
