using System;
using UIFramework;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// Provides mechanisms to invalidate and then re-apply a stored state object to a view model on the correct thread.
    /// </summary>
    public class StateApplierViewModel : ViewModel
    {
        /// <summary>
        /// Applies state on the dispatcher it provides, through ApplyStateOnDispatcherThread.
        /// </summary>
        private readonly StateApplier _actionDispatcher;
        private bool _disposed;

        protected StateApplierViewModel()
        {
            // The second argument is passed as it stands.
            _actionDispatcher = new StateApplier(ApplyStateOnDispatcherThread,2);
        }

        /// <summary>
        /// Work for this model runs on the applier's dispatcher rather than the base one.
        /// </summary>
        protected override System.Windows.Threading.Dispatcher Dispatcher
        {
            get
            {
                return _actionDispatcher.DeployAddin;
            }
        }

        /// <summary>
        /// Invalidate the stored State. If no existing state or the invalidatingState is not equal to the stored one
        /// then state will be re-applied.
        /// </summary>
        protected bool InvalidateState<TState>(TState invalidatingState, int id, bool applyAtLowPriority = false, bool forceOntoDispatcherWorkQueue = false) where TState : class
        {
            // The result is returned directly from the applier; id is passed with the state to
            // ApplyStateOnDispatcherThread.
            return _actionDispatcher.DeployFunction(invalidatingState, id, applyAtLowPriority, forceOntoDispatcherWorkQueue);
        }

        /// <summary>
        /// All types in the PadState type hierarchy will end up being processed by this method. It should look at the
        /// type of the state Object, cast it to the right actual state type and perform whatever action it needs to
        /// update the view model state.
        /// </summary>
        protected virtual void ApplyStateOnDispatcherThread(Type stateType, int id, object state)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    _actionDispatcher.Dispose();
                }
                base.Dispose(disposing);
                _disposed = true;
            }
        }
    }
}
