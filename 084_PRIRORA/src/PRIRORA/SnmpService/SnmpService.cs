using System;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters;
using System.ServiceModel;
using System.ServiceModel.Channels;

using ProtoBuf.ServiceModel;

using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.UtilsLib;

namespace PRIRORA.SnmpService
{
	[ServiceContract(Namespace = "http://PRIRORA.SnmpService", Name = "SnmpService",
		CallbackContract = typeof(ISnmpServiceCallback))]
	public interface ISnmpService :
		IDuplexKeepAlive
	{
		[OperationContract]
		int SnmpServiceVersion();

		[OperationContract]
		void SendData(SysHealthInfoType systemHealthInfoType, SysHealthDataType sysHealthData);
	}

	[ServiceContract]
	public interface ISnmpServiceCallback :
		IKeepAlive
	{
		[OperationContract]
		int SnmpCallbackVersion();
	}

	/// <summary>
	/// One instance serves every client, so all SendData calls write into the same DataCache
	/// singleton.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class SnmpService :
		KeepAliveService, ISnmpService // not  a per-session singleton because we want to be shared by everyone
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SnmpService",
			SourceLevels.Information);

		private const int CurrentVersion = 1;

		public SnmpService()
		{
		}

		public int SnmpServiceVersion()
		{
			return CurrentVersion;
		}

		public void SendData(SysHealthInfoType systemHealthInfoType, SysHealthDataType sysHealthData)
		{
			// Exceptions are logged and swallowed, so a failed cache update never reaches the
			// caller as a fault.
			try
			{
				ThreadManager.AddAndSetDebugName("SnmpService.SendData");
				Singleton<DataCache>.Instance.UpdateDataCache(systemHealthInfoType, sysHealthData);
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "SnmpService.SendData: Encountered exception: {0}", e);
			}
			finally
			{
				// In finally so the thread's debug name is cleared even when the update throws.
				ThreadManager.ClearDebugName();
			}
		}
	}

	public class SnmpServiceManager
	{
		private static SnmpServiceManager s_instance;

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SnmpServiceManager",
			SourceLevels.Information);

		private SingletonManagedService<ISnmpService> m_SnmpService;

		public SnmpServiceManager()
		{
			// Constructing a second manager trips this assert; Instance returns whichever object
			// was constructed first.
			PriroraAssert.Assert(s_instance == null, "Only one SnmpServiceManager may be created");
			s_instance = this;
		}

		public static SnmpServiceManager Instance
		{
			get
			{
				PriroraAssert.Assert(s_instance != null, "Trying to access SnmpServiceManager before it has been created");
				return s_instance;
			}
		}

		public void StartSnmpService()
		{
			s_trace.TraceEvent(TraceEventType.Verbose, 0, "Starting Snmp Service");
			m_SnmpService = new SingletonManagedService<ISnmpService>(new SnmpService(),
				new Binding[]{new NetTcpBinding{Security = {Mode = SecurityMode.None}}}, null);

			// Runs before OpenService, so the protobuf type model is complete before the endpoint
			// can receive messages.
			Singleton<ProtoBufTypeModelUtils>.Instance.IncludeExtraTypesInModel();
			m_SnmpService.AddOptionalEndpointBehaviour(new ProtoEndpointBehavior());

			m_SnmpService.OpenService();
		}
	}
}
