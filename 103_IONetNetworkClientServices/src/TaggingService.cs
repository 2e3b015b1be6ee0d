/*
 * Provides a per-session remote service that adds a global tag to, or removes it from, a network
 * domain identified by address. Both operations share OpenDomain, which resolves the tag by name
 * and the domain by address, logs the operation and runs a supplied callback. The callback's
 * boolean becomes the result. Exceptions are logged as errors and reported as false, and the
 * thread debug name is set and cleared around each call.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.ServiceModel;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.Severity;
using PRIRORA.RemotingFramework;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

namespace IONet.NetworkClientServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class TaggingService : KeepAliveService, ITaggingService
    {
        public const int ServiceVersion = 1;

        private static readonly SeverityTraceSource severityTraceSource = new SeverityTraceSource(nameof(TaggingService), SourceLevels.Information);

        /// <summary>
        /// Returns false without logging when either the tag name or the domain address does not
        /// resolve, and runs the callback only when both exist. The description, such as "add
        /// global tag", only labels the log lines.
        /// </summary>
        private bool OpenDomain(string tagName, Address domainAddress, Func<GlobalTag, Domain, bool> openCallback, string description)
        {
            NetManager netManager = LogicalsManager.Instance.NetManager;

            GlobalTag globalTag = netManager.GlobalTagsRegistry.GetTag(tagName);
            if (globalTag == null) return false;

            Domain domain = netManager.Domains.GetDomain(domainAddress);
            if (domain == null) return false;

            // The domain name is used only in the log text.
            DomainName domainName = netManager.Domains.Lookup(domain.Address);

            string operationDescription = $"\"{description}\" on {domainName} with {globalTag}";

            severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                "Performing {0}.", operationDescription);

            if (openCallback(globalTag, domain))
            {
                return true;
            }
            severityTraceSource.TraceEvent(TraceEventType.Warning, 0,
                "Failed to perform {0}.", operationDescription);
            return false;
        }

        int ITaggingService.TaggingServiceVersion() => ServiceVersion;

        bool ITaggingService.AddGlobalTagToDomain(string tagName, Address domainAddress)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(TaggingService) + "." + nameof(ITaggingService.AddGlobalTagToDomain));
                // Adding hands the resolved tag object itself to the domain's SetOrAddTags.
                return OpenDomain(tagName, domainAddress, (gt, d) => d.SetOrAddTags(gt), "add global tag");
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"AddGlobalTagToDomain: Encountered exception {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return false;
        }

        bool ITaggingService.RemoveGlobalTagFromDomain(string tagName, Address domainAddress)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(TaggingService) + "." + nameof(ITaggingService.RemoveGlobalTagFromDomain));
                // Removal passes only the tag's name, but OpenDomain still requires the tag to
                // exist in the registry before the callback runs.
                return OpenDomain(tagName, domainAddress, (gt, d) => d.RemoveTags(gt.Name), "remove global tag");
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"RemoveGlobalTagFromDomain: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return false;
        }

        /// <summary>
        /// Exported so ServicesBootstrapper discovers and opens this service.
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class TaggingServiceDescriptor : ServiceDescriptor<TaggingService, ITaggingService>
        {
        }
    }
}
