using System;
using System.Threading;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    ///     Provides versioning and update capabilities for a given VersionedComponentType, adjusting based on version availability.
    /// </summary>
    public abstract class Updater : IDisposable
    {
        private readonly VersionDataCache dataCache;
        private IHandlesProgress progressHandler;
        private bool loaded;
        private EventHandler cachedVersionsChanged;

        /// <summary>
        ///     Gets the versioned component mapped to this instance.
        /// </summary>
        public abstract Type VersionedComponentType
        {
            get;
        }

        /// <summary>
        ///     Configures the assigner controls used by this instance.
        /// </summary>
        protected abstract void ConfigureAssignerControls();

        /// <summary>
        ///     Perform an update for a target as part of this specific function.
        /// </summary>
        /// <param name="specifier">
        ///     A <see cref="VersionedComponentSpecifier"/> that uniquely identifies a VersionedComponent to be updated.
        /// </param>
        public abstract void DoUpdate(VersionedComponentSpecifier specifier);

        /// <summary>
        ///     Constructs an Updater that observes the given <see cref="VersionDataCache"/>. Once the instance has been loaded,
        ///     the CachedVersionsChanged event is raised whenever the cached version data changes.
        /// </summary>
        /// <param name="versionDataCache">
        ///     The <see cref="VersionDataCache"/> this instance will retrieve version information from.
        /// </param>
        protected Updater( VersionDataCache versionDataCache )
        {
            dataCache = versionDataCache;
            // Subscribed in the constructor and removed when this updater is disposed.
            dataCache.DataChanged += OnDataChanged;
        }

        /// <summary>
        ///     Gets or sets the handler for progress events.
        /// </summary>
        protected internal IHandlesProgress ProgressHandler
        {
            get
            {
                return progressHandler;
            }

            set
            {
                progressHandler = value;
            }
        }

        /// <summary>
        ///     Gets the version data cache.
        /// </summary>
        protected VersionDataCache VersionDataCache
        {
            get
            {
                return dataCache;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether version data has been loaded.
        /// </summary>
        public bool Loaded
        {
            get
            {
                return loaded;
            }
            private set
            {
                loaded = value;
            }
        }

        internal void LoadControls()
        {
            // Loaded is set only after the controls are configured, so change events cannot arrive
            // before the controls exist.
            ConfigureAssignerControls();
            Loaded = true;
        }

        /// <summary>
        ///     Adds the currently available versioning information to the supplied <see cref="VersionDataTable"/>.
        /// </summary>
        /// <param name="table">
        ///     A <see cref="VersionDataTable"/> to receive information about the versions available to this
        ///     instance of a type derived from Updater.
        /// </param>
        protected internal void AddVersionsToTable(VersionDataTable table)
        {
            VersionDataCache.AddToTable(table);
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            // Cache changes before loading are dropped; the view model's Load refreshes the table
            // itself after loading.
            if (!Loaded)
            {
                return;
            }

            OnCachedVersionsChanged();
        }

        /// <summary>
        ///     Occurs when the cached version data changes after this instance has been loaded.
        /// </summary>
        public event EventHandler CachedVersionsChanged
        {
            add
            {
                // Lock-free subscribe using compare-and-swap retries, so handlers added at once
                // from two threads are both kept.
                EventHandler e,
                             n = cachedVersionsChanged;

                do
                {
                    e = n;
                    EventHandler o = (EventHandler)Delegate.Combine(e,
                                                                    value);

                    n = Interlocked.CompareExchange(ref cachedVersionsChanged,
                                                    o,
                                                    e);
                } while (n != e);
            }

            remove
            {
                EventHandler e,
                             n = cachedVersionsChanged;

                do
                {
                    e = n;
                    EventHandler o = (EventHandler)Delegate.Remove(e,
                                                                   value);

                    n = Interlocked.CompareExchange(ref cachedVersionsChanged,
                                                    o,
                                                    e);
                } while (n != e);
            }
        }

        private void OnCachedVersionsChanged()
        {
            // Local copy keeps the call working if the last handler is removed concurrently.
            EventHandler handler = cachedVersionsChanged;

            if (handler == null)
            {
                return;
            }

            handler(this,
                    EventArgs.Empty);
        }

        /// <summary>
        ///     Dispose the resources used by the Updater.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        ///     Dispose the resources used by the Updater.
        /// </summary>
        /// <param name="disposing">
        ///     <see langword="true"/> if the object is being disposed by a call to the <see cref="Updater.Dispose()"/> method,
        ///     otherwise <see langword="false"/>.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drops subscribers and the cache subscription.
                dataCache.DataChanged -= OnDataChanged;
                cachedVersionsChanged = null;
            }
        }
    }
}
