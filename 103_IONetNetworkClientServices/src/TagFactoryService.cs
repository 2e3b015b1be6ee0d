/*
 * Provides a per-session remote service that creates, deletes, reorders and sorts global tags in
 * the network's GlobalTagsRegistry, which it reaches through LogicalsManager.Instance.NetManager.
 * Each operation names the current thread for debugging, logs its intent and calls one registry
 * method, then turns the outcome into a boolean. A registry refusal is logged as a warning, an
 * exception is logged as an error, and both yield false. The thread debug name is cleared in
 * finally on every path. The nested descriptor is exported so the bootstrapper opens the service.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.ServiceModel;

using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;

using PRIRORA.IONet.Tagging;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;

namespace IONet.NetworkClientServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class TagFactoryService : KeepAliveService, ITagFactoryService
    {
        public const int ServiceVersion = 1;

        private static readonly SeverityTraceSource severityTraceSource = new SeverityTraceSource(nameof(TagFactoryService), SourceLevels.Information);

        /// <summary>
        /// Resolved on each access through the LogicalsManager singleton rather than held in a
        /// field.
        /// </summary>
        private GlobalTagsRegistry GlobalTagsRegistry => LogicalsManager.Instance.NetManager.GlobalTagsRegistry;

        /// <summary>
        /// Unlike the other operations, this is a public method rather than an explicit interface
        /// implementation, so it can also be called on the class directly.
        /// </summary>
        public int TagFactoryServiceVersion()
        {
            return ServiceVersion;
        }

        bool ITagFactoryService.CreateGlobalTag(string tagName, bool isTopLevel)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(TagFactoryService) + "." + nameof(ITagFactoryService.CreateGlobalTag));
                // The description is built once and reused by both the intent and the failure log
                // lines.
                var tagDescription = $"global tag \"{tagName}\" (top level: {isTopLevel})";

                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Creating {0}.", tagDescription);
                // The code treats a null tag from the registry as a failed creation, which is
                // logged as a warning before returning false.
                var newTag = GlobalTagsRegistry.RegisterTag(tagName, isTopLevel);
                if (newTag != null)
                {
                    return true;
                }
                severityTraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to create {0}.", tagDescription);
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"CreateGlobalTag: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return false;
        }

        bool ITagFactoryService.DeleteGlobalTag(string tagName)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(TagFactoryService) + "." + nameof(ITagFactoryService.DeleteGlobalTag));

                var tagDescription = $"global tag \"{tagName}\".";
                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Deleting {0}.", tagDescription);

                // The registry's boolean decides the result; false leads to the warning below.
                if (GlobalTagsRegistry.DeregisterTag(tagName))
                {
                    return true;
                }

                severityTraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to delete {0}.", tagDescription);
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"DeleteGlobalTag: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return false;
        }

        bool ITagFactoryService.MoveGlobalTag(string tagName, int newTagIndex)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(TagFactoryService) + "." + nameof(ITagFactoryService.MoveGlobalTag));

                var tagDescription = $"global tag \"{tagName}\" to {newTagIndex}.";

                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Moving {0}.", tagDescription);
                // newTagIndex is passed through as given, and the registry's boolean decides
                // whether the move counts as done.
                if (GlobalTagsRegistry.ReorderTag(tagName, newTagIndex))
                {
                    return true;
                }

                severityTraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to move {0}.", tagDescription);
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"MoveGlobalTag: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return false;
        }


        bool ITagFactoryService.SortGlobalTags(bool topLevelOnly, bool recursive)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(TagFactoryService) + "." + nameof(ITagFactoryService.SortGlobalTags));
                // SortTags returns nothing, so success is reported whenever it does not throw.
                GlobalTagsRegistry.SortTags(topLevelOnly, recursive);

                return true;
            }
            catch (Exception exception)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"SortGlobalTags: Encountered exception: {exception}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            // Reached only after an exception was caught.
            return false;
        }

        /// <summary>
        /// Exported so ServicesBootstrapper discovers and opens this service.
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class TagFactoryServiceDescriptor : ServiceDescriptor<TagFactoryService, ITagFactoryService>
        {
        }
    }
}
