/*
 * Tracks which access-control level is active for an assigner control and lets the UI request a
 * different one. Display values received from the control set the active level and the index they
 * carry. A change of level raises notifications for the id and both derived flags, then
 * ActiveLevelChanged. ActivateLevel only sends a request with the last received index and leaves
 * local state unchanged until a display value arrives.
 */
using System;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes.AccessControlArgs;

namespace PRIRORA.AccessControl.ViewModel
{
    public class ActiveAccessControlLevelViewModel : AssignerControlViewModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ActiveAccessControlLevelViewModel");

        /// <summary>
        /// Stays 0 until the first matching display value is received.
        /// </summary>
        private int fppIndex;
        private Guid activeLevelId;

        public event Action ActiveLevelChanged;

        public ActiveAccessControlLevelViewModel()
        {
        }

        #region Properties

        public Guid ActiveLevelId
        {
            get { return activeLevelId; }
            set
            {
                // Repeating the current id returns early, so no notifications or events fire.
                if (activeLevelId.Equals(value))
                    return;

                activeLevelId = value;
                NotifyActiveLevelChanged();
            }
        }

        public bool IsAdminLevelActive
        {
            get { return ActiveLevelId.Equals(AccessControlFeatures.AdminId); }
        }

        public bool IsDefaultLevelActive
        {
            get { return ActiveLevelId.Equals(AccessControlFeatures.DefaultId); }
        }
        #endregion

        public void ActivateLevel(AccessControlLevelValues levelToActivate)
        {
            // Nothing is sent while EventAssignerControl is null.
            EventAssignerControl?.Send(new ActiveAccessControlLevelEventArgs(fppIndex, levelToActivate));
        }

        private void NotifyActiveLevelChanged()
        {
            OnPropertyChanged("ActiveLevelId");
            OnPropertyChanged("IsAdminLevelActive");
            OnPropertyChanged("IsDefaultLevelActive");

            // This runs after the property notifications, so handlers see the updated flags.
            ActiveLevelChanged?.Invoke();
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is ActiveAccessControlLevelEventArgs activeAccessControlLevelEventArgs)
            {
                // The index is stored before the level so that handlers reacting to the change,
                // and later ActivateLevel calls, use the index that came with this level.
                fppIndex = activeAccessControlLevelEventArgs.FppIndex;
                ActiveLevelId = activeAccessControlLevelEventArgs.ActiveAccessControlLevel.Id;
            }
            else
            {
                // Other argument types are only logged and leave the index and level unchanged.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Incorrect value event args received");
            }
        }
    }
}
