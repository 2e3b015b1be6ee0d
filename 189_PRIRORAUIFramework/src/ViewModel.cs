using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// Base class used by all view models in the client, which will eventually have a view attached to it (in this
    /// implementation the view knows the view model, but not vica versa - not requiring the two to be bound).
    /// <br/>
    /// This base class provides a support for child view models and functions to be executed on the view layer
    /// in a thread-safe manner (for WPF, the view layer thread is considered the UIs thread).
    /// <br/>
    /// This class also has a mechanism to describe the view/viewmodel tree relationship. This is done by
    /// monitoring WPF's FrameworkElement Loaded/Unloaded events. Objects receving the Loaded event are
    /// notified via the FirstViewAttached method, while objects receinving the Unloaded event are
    /// notified via the LastViewDetached method. Renderers should attach themself to view models using the ViewModel
    /// attached property. see ViewModelEx.ViewModelProperty.
    /// </summary>
    public abstract class ViewModel : DynamicPropertyObject, IDisposable
    {
        /// <summary>
        /// Tracing is switched off while running in a designer, so design-time instances of derived
        /// view models do not emit trace output.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new("ViewModel", SourceLevels.Information, !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode);

        public bool AnyViewsAttached => m_attachedViewsCount > 0;

        private bool m_disposed;

        private int m_attachedViewsCount;

        /// <summary>
        /// This list is also the lock object for every read and change of the child set.
        /// </summary>
        private readonly List<ViewModel> m_children = new();
        /// <summary>
        /// Captured at construction, so a view model must be created after the WPF Application
        /// exists; Dispatcher can be overridden to route UI work elsewhere.
        /// </summary>
        private readonly Dispatcher m_dispatcher = Application.Current.Dispatcher;

        protected ViewModel()
        {
        }

        /// <summary>
        /// Called from ViewModelEx on the UI thread; the count lets one view model serve several
        /// views, and FirstViewAttached runs only on the change from zero to one.
        /// </summary>
        internal void ViewAttached(FrameworkElement view)
        {
            m_attachedViewsCount++;

            if (m_attachedViewsCount == 1)
            {
                // First view connected
                FirstViewAttached();
            }
        }

        /// <summary>
        /// LastViewDetached runs only when the count falls back to zero, so nested or repeated
        /// Loaded/Unloaded pairs do not fire it early.
        /// </summary>
        internal void ViewDetached(FrameworkElement view)
        {
            m_attachedViewsCount--;

            if (m_attachedViewsCount == 0)
            {
                // Last view disconnected
                LastViewDetached();
            }
        }

        /// <summary>
        /// The dispatcher used by this ViewModel to invoke methods in the UI thread
        /// Used by UpdateUI and should be used to re-dispatch operations that are invoked with
        /// BeginInvoke.
        /// </summary>
        protected virtual Dispatcher Dispatcher => m_dispatcher;

        /// <summary>
        /// Called when this is has been bound to a visible view.
        /// For DevExpress, when using a UserControl, this is the same as visible. However,
        /// for some containers (DockingManager to name one), the view is created once, and reused by
        /// switching visibility. In this cases, and to allow cross platform/position control, this
        /// is the method to use to "controll" if the view is really connected to a view model (please note that
        /// neither WPF or DevExpress has a "official" mechanism for informing a view about view model binding,
        /// which also inherently mean that there is no guaranteed way to have a view/viewmodel tree matching the
        /// WPF visual tree).
        /// </summary>
        public virtual void FirstViewAttached()
        {
        }

        /// <summary>
        /// called when this view model is no longer associated with any view
        /// <seealso cref="FirstViewAttached"/>
        /// </summary>
        public virtual void LastViewDetached()
        {
        }

        /// <summary>
        /// Execute an action in the UI thread (A method call on the ViewModel should use thie method to update UI).
        /// The call is queued and executed in the UI thread when the UI is idle.
        /// </summary>
        /// <param name="method">Action to invoke</param>
        /// <param name="useRenderPriority">If true, executes at <see cref="DispatcherPriority.Render" /> priority, after layout and rendering</param>
        protected void UpdateUI(Action method, bool useRenderPriority = false)
        {
            // BeginInvoke queues the work and returns at once, so callers on any thread never
            // wait; Render priority runs after pending layout work.
            Dispatcher.BeginInvoke(useRenderPriority ? DispatcherPriority.Render : DispatcherPriority.Normal, () => {
                try
                {
                    method();
                }
                catch (Exception ex)
                {
                    // The exception is always traced first, so it is recorded even when the
                    // process is not allowed to terminate on it.
                    s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("UpdateUI: Exception in method provided was {0}", ex));
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        // Rethrowing on the dispatcher thread makes it an unhandled UI exception;
                        // otherwise it is swallowed here.
                        throw;
                    }
                }
            });
        }

        public void Dispose()
        {
            Dispose(true);
            // No finilizer, SupressFinileize not needed
        }

        /// <summary>
        /// Safe to call more than once; children are disposed only on the first call with disposing
        /// set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Clean up managed resources
                ViewModel[] children;
                // The children are copied and the list emptied under the lock, then disposed
                // outside it, so a child's Dispose cannot deadlock against this list.
                lock (m_children)
                {
                    children = m_children.ToArray();
                    m_children.Clear();
                }

                foreach (var child in children)
                {
                    try
                    {
                        // One failing child is logged and skipped so the remaining children are
                        // still disposed.
                        child.Dispose();
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Error disposing of child: {0}", ex.Message);
                    }
                }
            }

            m_disposed = true;
        }

        /// <summary>
        /// Loads every registered child recursively, parent first, on the calling thread.
        /// </summary>
        public virtual void Load()
        {
            DispatchToUIThread();
        }

        private void DispatchToUIThread()
        {
            foreach (var child in Children)
            {
                child.Load();
            }
        }

        protected IEnumerable<ViewModel> Children
        {
            get
            {
                // After disposal callers see an empty sequence rather than the cleared list.
                if (m_disposed)
                {
                    return Enumerable.Empty<ViewModel>();
                }

                lock (m_children)
                {
                    // A copy is returned, so later enumeration is safe while other threads
                    // change the list.
                    return m_children.ToArray();
                }
            }
        }

        /// <summary>
        /// Register child view models to this view model
        /// </summary>
        /// <param name="children">Children to register</param>
        /// <returns>
        /// Returns true if children was registered</returns>
        protected bool AddChildren(IEnumerable<ViewModel> children)
        {
            // Materialized once so the sequence is enumerated a single time for both the duplicate
            // check and the add.
            return AddChildren(children.ToArray());
        }


        /// <summary>
        /// Register child view models to this view model
        /// </summary>
        /// <param name="children">Children to register</param>
        /// <returns>
        /// Returns true if children was registered</returns>
        protected bool AddChildren(params ViewModel[] children)
        {
            lock (m_children)
            {
                // Checked inside the lock so a child cannot be added after Dispose has taken its
                // copy.
                if (m_disposed)
                {
                    return false;
                }

                // Any child already registered throws before anything is added, so a failed call
                // leaves the list unchanged; duplicates inside the same call are not caught.
                foreach (var alreadyRegistered in children.Where(m_children.Contains))
                {
                    throw new ArgumentException($"Child \"{alreadyRegistered}\" is already registered", nameof(children));
                }

                m_children.AddRange(children);
            }

            foreach (var child in children)
            {
                // AddedChild runs outside the lock so overrides may touch the child list without
                // deadlocking.
                AddedChild(child);
            }

            return true;
        }

        protected virtual void AddedChild(ViewModel child)
        {
        }

        protected bool RemoveChild(ViewModel child)
        {
            bool removed;
            lock (m_children)
            {
                if (m_disposed)
                {
                    return false;
                }

                // Returns false if the child was never registered or the parent is disposed; the
                // child is not disposed here.
                removed = m_children.Remove(child);
            }

            if (removed)
            {
                RemovedChild(child);
            }

            return removed;
        }

        protected virtual void RemovedChild(ViewModel child)
        {
        }

        /// <summary>
        /// Walk the view model tree delegating calls to a specified tree node type
        /// </summary>
        /// <typeparam name="TNode">Tree node type</typeparam>
        /// <param name="action">
        /// The action to execute when encountering node of a certain type</param>
        public void PerformTreeAction<TNode>(Action<TNode> action) where TNode : class
        {
            // Visits this node before its children, so the walk is depth-first pre-order over
            // every node of type TNode.
            if (this is TNode node)
            {
                action(node);
            }

            foreach (var child in Children)
            {
                child.PerformTreeAction(action);
            }
        }
    }
}
