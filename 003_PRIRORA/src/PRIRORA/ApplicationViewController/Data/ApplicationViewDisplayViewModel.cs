using System;

using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.ApplicationViewController;
using PRIRORA.ApplicationViewController.Data;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.GenericFunctionLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using ApplicationViewControllerArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs;

namespace PRIRORA.ApplicationViewController.Data
{
    /// <summary>
    /// View for handling applications displaying themselves
    /// </summary>
    public class ApplicationViewDisplayViewModel : ApplicationViewBaseViewModel
    {

        private ApplicationViewControllerArgs.ApplicationViewDisplayListValueEventArgs appList;
        #region source
        private EventHandler applicationViewListChanged;

        #endregion

        /// <summary>
        /// Our simple constructor
        /// </summary>
        /// <param name="appUniqueId"></param>
        public ApplicationViewDisplayViewModel(long appUniqueId): base(appUniqueId)
        {
        }

        #region events
        /// <summary>
        /// Notification that the list has changed
        /// </summary>
        public event EventHandler ApplicationViewListChanged
        {
            add
            {
                // Lock-free subscribe: retry until no other thread changed the delegate between
                // the read and the swap.
                var initialValue = applicationViewListChanged;

                // Interlocked.CompareExchange() compares applicationViewListChanged to initialValue.
                // If they are the same, then applicationViewListChanged is updated to equal the value of
                // the right hand parameter (newValue).  The return value is the old value
                // of applicationViewListChanged
                //
                // If they are different, applicationViewListChanged is not updated and the return value is the
                // value of applicationViewListChanged prior to our temporary work.  This could already have been
                // updated by another thread.
                //
                // The upshot is that this is a thread safe method

                var oldValue = initialValue;
                do
                {
                    initialValue = oldValue;
                    var newValue = (EventHandler)Delegate.Combine(initialValue, value);

                    oldValue = System.Threading.Interlocked.CompareExchange(ref applicationViewListChanged, newValue, initialValue);
                } while (!ReferenceEquals(oldValue, initialValue));
            }

            remove
            {
                var initialValue = applicationViewListChanged;

                // See comment above
                var oldValue = initialValue;
                do
                {
                    initialValue = oldValue;
                    var newValue = (EventHandler)Delegate.Remove(initialValue, value);

                    oldValue = System.Threading.Interlocked.CompareExchange(ref applicationViewListChanged, newValue, initialValue);
                } while (!ReferenceEquals(oldValue, initialValue));
            }

        }
        #endregion

        #region source and binding properties

        /// <summary>
        /// List of applications
        /// </summary>
        public ApplicationViewControllerArgs.ApplicationViewDisplayListValueEventArgs ApplicationViewList
        {
            get { return appList; }
            private set
            {
                // Compares references, so an equal but new args object still raises both
                // notifications.
                if (appList == value) return ;//nothing changed
                appList = value;
                OnPropertyChanged("ApplicationViewList");
                // PropertyChanged fires first for bindings, then the plain event.
                OnApplicationViewListChanged();

            }
        }
        #endregion

        #region event raisers
        private void OnApplicationViewListChanged()
        {
            var t = applicationViewListChanged;
            if (t != null)
                t(this, EventArgs.Empty);
        }
        #endregion

        #region Assigner notification handlers
        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Other value types are ignored, leaving the current list in place.
            var args = valueEventArgs as ApplicationViewControllerArgs.ApplicationViewDisplayListValueEventArgs;
            if (args != null)
                ApplicationViewList = args;
        }
        #endregion
    }
}
