using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Snapshotting
{
    /// <summary>
    /// Enable the user to save and restore routing databases to and from snapshots.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class Snapshotter
    {
        private readonly IProvidesLocalHost provider;
        private SnapshotLoader snapshotLoader;
        private readonly SnapshotLoaderRegistry snapshotLoaderRegistry;

        /// <summary>
        /// The trace source for this class and namespace.
        /// </summary>
        private static readonly TraceSource traceSource = RoutingTraceSource.Trace;

        [ImportingConstructor]
        private Snapshotter(SnapshotLoaderRegistry snapshotLoaderRegistry)
        {
            this.snapshotLoaderRegistry = snapshotLoaderRegistry;
            provider = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider;
        }

        private SnapshotLoaderRegistry LoaderRegistry
        {
            get { return snapshotLoaderRegistry; }
        }

        /// <summary>
        /// Loads the snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        /// <param name="loadMode">The load mode.</param>
        /// <param name="reportFailureAction">The report failure action.</param>
        /// <exception cref="InvalidOperationException">Thrown when the snapshot fails to load.</exception>
        public void LoadSnapshot(Router.Snapshot snapshot, SnapshotLoadMode loadMode, Action<Route> reportFailureAction)
        {
            // The loader chosen last is kept, so SaveRequiredAfterLoad and MarkAsSaved act on the
            // most recent load mode, even when that load fails.
            snapshotLoader = LoaderRegistry.GetSnapshotLoader(loadMode);
            if (snapshotLoader == null)
            {
                throw new InvalidOperationException(
                    string.Format("Failed to find SnapshotLoader for SnapshotLoadMode {0}", loadMode));
            }

            // A false result, such as an invalid snapshot, is raised as an exception.
            if (false == snapshotLoader.LoadSnapshot(snapshot, reportFailureAction))
            {
                throw new InvalidOperationException("Failed to load routingMemento.Snapshot.");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [data changed].
        /// </summary>
        /// <value><c>true</c> if [data changed]; otherwise, <c>false</c>.</value>
        public bool DataChanged
        {
            get
            {
                // Unsaved if the route database changed or the last load flagged a change.
                bool dataChanged = RouteDatabase.Instance.DataChanged || SaveRequiredAfterLoad;
                traceSource.TraceEvent(
                    TraceEventType.Verbose, 0, dataChanged ? "Router detected unsaved data." : "Router detects no unsaved data.");

                return dataChanged;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [save required after load].
        /// </summary>
        /// <value><c>true</c> if [save required after load]; otherwise, <c>false</c>.</value>
        public bool SaveRequiredAfterLoad
        {
            // False before any loader has been chosen.
            get { return snapshotLoader != null && snapshotLoader.DataChangedByLoad; }
        }

        /// <summary>
        /// Resets the data changed.
        /// </summary>
        public void ResetDataChanged()
        {
            // Clears only the route database flag; the loader flag is cleared by MarkAsSaved.
            RouteDatabase.Instance.ResetDataChanged();
        }

        /// <summary>
        /// Marks the network host state as having been saved, clearing its data changed flag.
        /// </summary>
        public void MarkAsSaved()
        {
            snapshotLoader?.ResetDataChanged();
        }

        /// <summary>
        /// Gets the running system's current Routing Database.
        /// </summary>
        /// <value>The current snapshot.</value>
        public Router.Snapshot CurrentSnapshot
        {
            get
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Router taking new snapshot of data.");
                // Every read builds a new snapshot from the local host provider, so reading this
                // property twice gives two separate captures.
                return new Router.Snapshot(provider);
            }
        }
    }
}
