using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
	public static class ServiceBindingsBuilder
	{
		/// <summary>
		/// Both bindings get the same timeouts; the TCP binding comes first.
		/// </summary>
		public static Binding[] BuildBindings() =>
			new []{ BuildClientTcpBinding(), BuildNamedPipeBinding() }
			.Select(binding => ApplyTimeouts(binding))
			.ToArray();

		public static Binding BuildClientTcpBinding()
		{
			var binding = (NetTcpBinding)DefaultBindings.MakeDefaultTcpBinding();
			binding.MaxBufferPoolSize = Int32.MaxValue;
			binding.MaxBufferSize = Int32.MaxValue;
			binding.MaxReceivedMessageSize = Int32.MaxValue;
			// Ordered reliable session; a session with no traffic for 10 minutes is faulted. Set on the binding's own
			// session: Mono's binding has none (and no setter), so there the binding stays a plain net.tcp one.
			if (binding.ReliableSession != null)
			{
				binding.ReliableSession.Enabled = true;
				binding.ReliableSession.Ordered = true;
				binding.ReliableSession.InactivityTimeout = TimeSpan.FromMinutes(10);
			}

			binding.ReaderQuotas = MakeReaderQuotas();
			return binding;
		}

		public static Binding BuildNamedPipeBinding()
		{
			var binding = (NetNamedPipeBinding)DefaultBindings.MakeDefaultNetPipeBinding();
			binding.MaxBufferPoolSize = Int32.MaxValue;
			binding.MaxBufferSize = Int32.MaxValue;
			binding.MaxReceivedMessageSize = Int32.MaxValue;
			binding.ReaderQuotas = MakeReaderQuotas();
			
			return binding;
		}

		// Allow sending enormously large volumes of data:
		// That limits will not be reached when relying on the standard quotas!
		// Alternative: Use streaming for exchanging amounts of data that are to big to be transferred in one chunk:
		private static XmlDictionaryReaderQuotas MakeReaderQuotas()
		{
			return new XmlDictionaryReaderQuotas
			{
				MaxArrayLength = Int32.MaxValue,
				MaxDepth = 32,
				MaxStringContentLength = Int32.MaxValue,
				MaxBytesPerRead = Int32.MaxValue,
				MaxNameTableCharCount = Int32.MaxValue
			};
		}

		private static readonly TimeSpan defaultTimeout = TimeSpan.FromMinutes(1);
		/// <summary>
		/// 24 days, 20 hours, 31 minutes and 23 seconds, so an idle session is not closed in
		/// practice.
		/// </summary>
		private static readonly TimeSpan receiveTimeout = new TimeSpan(24, 20, 31, 23);

		private static Binding ApplyTimeouts(Binding binding)
		{
			PriroraAssert.Assert(binding != null, "binding is null");

			// Open, close and send each give up after one minute.
			binding.CloseTimeout = defaultTimeout;
			binding.OpenTimeout = defaultTimeout;

			binding.SendTimeout = defaultTimeout;
			binding.ReceiveTimeout = receiveTimeout;

			return binding;
		}
	}
}
