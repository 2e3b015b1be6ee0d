/*
 * Exposes host and domain housekeeping as a per-session service: deleting one host, deregistering
 * hosts in bulk, and renaming a domain. Each call reaches the shared DomainsManager and
 * HostsManager through the ConditionEventArgsPluginEventArgs singleton. Each call also tags the
 * thread with a debug name, which its finally block clears. Any exception becomes a logged error
 * and a false or empty result, so callers never see it.
 */
namespace IONet.NetworkClientServices
{
	using PRIRORA.IONet;
	using PRIRORA.IONet.Remote.Domains;
	using PRIRORA.Severity;
	using System;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.Linq;
	using System.ServiceModel;
	using PRIRORA.RemotingFramework;
	using PRIRORA.NetworkUtils.Platform;
	using PRIRORA.IONet.Domains;
	using PRIRORA.IONet.Hosts;
	using PRIRORA.UtilsLib;

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
	sealed class DomainsManagementService : KeepAliveService, IDomainsManagementService
	{
		public const int ServiceVersion = 1;

		[Export(typeof(IDescribesService))]
		class Descriptor : ServiceDescriptor<DomainsManagementService, IDomainsManagementService> { }
		static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(DomainsManagementService), SourceLevels.Information);

		/// <summary>
		/// Re-read from the singleton on every access, so all sessions work on the same domain and
		/// host state.
		/// </summary>
		static DomainsManager Domains { get { return ConditionEventArgsPluginEventArgs.Instance.AttachDatabaseAndDeleteImage.Domains; } }
		static HostsManager Hosts { get { return ConditionEventArgsPluginEventArgs.Instance.AttachDatabaseAndDeleteImage.Hosts; } }
		int IDomainsManagementService.DomainsManagementServiceVersion() { return 1; }

		bool IDomainsManagementService.DeleteOfflineHost(HostID hostId)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("DomainsManagementService.DeleteOfflineHost");
				var d = Domains.GetDomain(new Address(hostId));
				// Hosts marked Ignore are refused, giving false without any deregistration.
				if (d == null || d.NetStatus == NetworkStatus.Ignore) return false;
				trace.TraceEvent(TraceEventType.Information, 0, "Deleting offline host \"{0}\".", d.Name);
				// True when Deregister reports at least one removed domain.
				return Domains.Deregister(d.Address).Any();
			}
			catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"DeleteOfflineHost: Encountered exception {e}"); }
			finally { ThreadManager.ClearDebugName(); }
			return false;
		}

		Address[] IDomainsManagementService.PurgeOfflineHosts()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("DomainsManagementService.PurgeOfflineHosts");
				// Takes every host whose status is not Ignore; with three hosts of which one is
				// Ignore, two addresses go to Deregister.
				var hosts = Hosts.AllHosts.Where(host => host.NetStatus != NetworkStatus.Ignore).ToArray();
				if (hosts.Length == 0) return Array.Empty<Address>();
				trace.TraceEvent(TraceEventType.Information, 0, "Deleting offline hosts {0}.", hosts.Select(host => host.Name).AsString(false, true, " "));
				var hostAddresses = hosts.Select(host => host.Address).ToArray();
				var deregisteredDomains = Domains.Deregister(hostAddresses);
				// Reports the domains Deregister actually removed, not the requested hosts, so the
				// counts may differ.
				return deregisteredDomains.Select(domain => domain.Address).ToArray();
			}
			catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"PurgeOfflineHosts: Encountered exception: {e}"); }
			finally { ThreadManager.ClearDebugName(); }
			return Array.Empty<Address>();
		}

		bool IDomainsManagementService.SetDomainName(Address address, string name)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("DomainsManagementService.SetDomainName");
				var domain = Domains.GetDomain(address);
				if (domain == null) return false;
				// Looked up before the rename so the trace shows the old name.
				var domainName = Domains.Lookup(domain.Address);
				trace.TraceEvent(TraceEventType.Information, 0, "Setting domain {0} name to \"{1}\".", domainName, name);
				domain.Name = name;
				// Reads the name back, so a setter that rejects or alters the value yields false.
				return domain.Name == name;
			}
			catch (Exception e) { trace.TraceEvent(TraceEventType.Error, 0, $"SetDomainName: Encountered exception: {e}"); }
			finally { ThreadManager.ClearDebugName(); }
			return false;
		}
	}
}
