using System;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel.Composition;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.IONet;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.IONet.Tagging;
using PRIRORA.IONet.Domains;

namespace IONet.NetworkClientServices
{
    /// <summary>
    /// Implements <see cref="ITaggingService"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class TaggingService : KeepAliveService, ITaggingService
    {
        /// <summary>
        /// The current version of the service.
        /// </summary>
        public const Int32 ServiceVersion = 1;

        /// <summary>
        /// Two-way channel (tracing and service version).
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class Descriptor : ServiceDescriptor<TaggingService, ITaggingService> { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public TaggingService() : base() {}
        
        /// <summary>
        /// The trace-source for this class.
        /// </summary>
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("TaggingService", SourceLevels.Information);

        /// <summary>
        /// Common edit handling.
        /// </summary>
        private Boolean PerformTagEdit(String tagName, Address domainAddress, Func<GlobalTag, Domain, Boolean> edit, String operation)
        {
            // Tag and domain are looked up in the same net state before the edit runs, so the
            // delegate never receives null.
            var netState = NetStateBootstrap.Instance.NetState;

            var tag = netState.GlobalTagsRegistry.GetTag(tagName);
            // An unknown tag returns false without any trace.
            if (tag == null)
            {
                return false;
            }

            var domain = netState.Domains.GetDomain(domainAddress);
            if (domain == null)
            {
                // An unknown domain likewise returns false silently; only edits that reach the
                // delegate are logged.
                return false;
            }

            // The name is looked up from domain.Address rather than the caller's address, so the
            // trace shows the resolved domain.
            var domainName = netState.Domains.Lookup(domain.Address);

            var description = String.Format("\"{0}\" on {1} with {2}", operation, domainName, tag);

            TaggingService.Tracer.TraceEvent(TraceEventType.Information, 0, "Performing {0}.", description);

            // The delegate's own result decides success; a false from it produces the warning
            // below.
            if (edit(tag, domain))
            {
                return true;
            }

            TaggingService.Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to perform {0}.", description);

            return false;
        }

        #region ITaggingService

        /// <summary>
        /// Gets the version of the service.
        /// </summary>
        /// <returns>The service version.</returns>
        Int32 ITaggingService.TaggingServiceVersion()
        {
            // Literal kept in step with ServiceVersion by hand.
            return 1;
        }
        
        /// <summary>
        /// Set the global tag for the specified domain.
        /// </summary>
        /// <param name="tagName">The name of the tag.</param>
        /// <param name="domainAddress">The domain address.</param>
        /// <returns><b>false</b> on failure; <b>true</b> on success.</returns>
        bool ITaggingService.AddGlobalTagToDomain(String tagName, Address domainAddress)
        {
            return PerformTagEdit(tagName, domainAddress, (tag, domain) => domain.SetOrAddTags(tag), "add global tag");
        }

        /// <summary>
        /// Clear the global tag for the specified domain.
        /// </summary>
        /// <param name="tagName">The name of the tag.</param>
        /// <param name="domainAddress">The domain address.</param>
        /// <returns><b>false</b> on failure; <b>true</b> on success.</returns>
        bool ITaggingService.RemoveGlobalTagFromDomain(string tagName, Address domainAddress)
        {
            // Removal is by tag name, while adding passes the tag object itself.
            return PerformTagEdit(tagName, domainAddress, (tag, domain) => domain.RemoveTags(tag.Name), "remove global tag");
        }

        #endregion
    }
}
