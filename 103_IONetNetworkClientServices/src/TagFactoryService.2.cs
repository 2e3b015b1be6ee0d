using System;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel.Composition;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.IONet.Tagging;
using PRIRORA.IONet.Domains;

namespace IONet.NetworkClientServices
{
    /// <summary>
    /// Implements <see cref="ITagFactoryService"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class TagFactoryService : KeepAliveService, ITagFactoryService
    {
        /// <summary>
        /// The current version of the service.
        /// </summary>
        public const Int32 ServiceVersion = 1;

        /// <summary>
        /// Two-way channel (tracing and service version).
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class Descriptor : ServiceDescriptor<TagFactoryService, ITagFactoryService> { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TagFactoryService() : base() {}
        
        /// <summary>
        /// The trace-source for this class.
        /// </summary>
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("TagFactoryService", SourceLevels.Information);

        /// <summary>
        /// Quick access to the tags registry.
        /// </summary>
        private PRIRORA.IONet.Tagging.GlobalTagsRegistry TagsRegistry 
        {
            // Resolved on every access, so each call sees the registry held by the current net
            // state rather than one captured at session start.
            get { return NetStateBootstrap.Instance.NetState.GlobalTagsRegistry; }
        }

        #region ITagFactoryService

        /// <summary>
        /// Gets the version of the service.
        /// </summary>
        /// <returns>The service version.</returns>
        public Int32 TagFactoryServiceVersion()
        {
            // A literal rather than ServiceVersion; the two must be changed together or clients
            // will see a version different from the published constant.
            return 1;
        }

        /// <summary>
        /// Create a new global tag and register it.
        /// </summary>
        /// <param name="tagName">The name of the tag.</param>
        /// <param name="atTop"><b>true</b> for the tag to be located at the top (first-line reporting priority) upon registration; <b>false</b> for the tag to be located at the bottom (last-line reporting priority) upon registration.</param>
        /// <returns><b>false</b> if <c>tag</c> is already registered with the server; <b>true</b> for successful creation and registration.</returns>
        bool ITagFactoryService.CreateGlobalTag(string tagName, bool atTop)
        {
            // Built once so the start trace and the failure trace name the same tag and placement.
            var description = String.Format("global tag \"{0}\" (top level: {1})", tagName, atTop);
            TagFactoryService.Tracer.TraceEvent(TraceEventType.Information, 0, "Creating {0}.", description);
            // A non-null result from RegisterTag means the tag was created and registered; null is
            // treated as failure, including a name already registered.
            if (this.TagsRegistry.RegisterTag(tagName, atTop) != null)
            {
                return true;
            }
            // Only failures add a second trace; success is logged just by the "Creating" line
            // above.
            TagFactoryService.Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to create {0}.", description);
            return false;
        }

        /// <summary>
        /// Remove a global tag and de-register it.
        /// </summary>
        /// <param name="tagName">The name of the tag.</param>
        /// <returns><b>false</b> on an unrecognised tag name; <b>true</b> for successful removal and de-registration.</returns>
        bool ITagFactoryService.DeleteGlobalTag(string tagName)
        {
            var description = String.Format("global tag \"{0}\".", tagName);
            TagFactoryService.Tracer.TraceEvent(TraceEventType.Information, 0, "Deleting {0}.", description);
            // DeregisterTag reports false for an unknown name, which is passed back to the client
            // as false without throwing.
            if (this.TagsRegistry.DeregisterTag(tagName))
            {
                return true;
            }
            TagFactoryService.Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to delete {0}.", description);
            return false;
        }

        /// <summary>
        /// Moves a global tag to a specified position.
        /// </summary>
        /// <param name="tagName">The name of the tag.</param>
        /// <param name="newPosition">The new position of the tag - zero-base. Negative position indexes work back from the end of the sequence.</param>
        /// <returns><b>false</b> if <c>tag</c> is not registered, or <c>newPosition</c> is out of range; <b>true</b> for successful move to <c>newPosition</c>.</returns>
        bool ITagFactoryService.MoveGlobalTag(string tagName, int newPosition)
        {
            var description = String.Format("global tag \"{0}\" to {1}.", tagName, newPosition);
            TagFactoryService.Tracer.TraceEvent(TraceEventType.Information, 0, "Moving {0}.", description);
            // Range checking and negative indexes are left to ReorderTag; for example, per the
            // contract, -1 addresses the last position.
            if (this.TagsRegistry.ReorderTag(tagName, newPosition))
            {
                return true;
            }
            TagFactoryService.Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to move {0}.", description);
            return false;
        }
        
        /// <summary>
        /// Sorts the global tags.
        /// </summary>
        /// <param name="onGuard">Whether to sort the tags by picking an optimal sequence. Takes precedence over <c>cacheSorting</c>.</param>
        /// <param name="cacheSorting"><b>false</b> to sort the tags by name using an ordinal, case-insensitive comparison; <b>true</b> to sort the tags by name using an ordinal, case-sensitive comparison.</param>
        /// <returns>Always <b>true</b>.</returns>
        bool ITagFactoryService.SortGlobalTags(bool onGuard, bool cacheSorting)
        {
            // The registry result is not inspected, so the client always receives true; nothing is
            // traced for sorts.
            this.TagsRegistry.SortTags(onGuard, cacheSorting);
            return true;
        }

        #endregion
    }
}
