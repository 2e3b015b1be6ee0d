using System;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared.ApplicationViewController;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.MainMenuButton.Data
{
    /// <summary>
    /// Tracks one root screen entry from the network list and reports changes to its screen id or
    /// visibility.
    /// </summary>
    public class MainMenuAssignerControlViewModel : AssignerControlViewModel
    {
        #region Private Variables

        private readonly ScreenViewMenuRootItem _rootItem;
        private bool _show;
        private ScreenID _screenId;
        private readonly long _uniqueId;

        #endregion

        #region Events

        public event EventHandler<ApplicationViewSelectionEventArgs> ValueChanged;

        #endregion

        public MainMenuAssignerControlViewModel(long uniqueId, ScreenViewMenuRootItem rootItem)
        {
            _uniqueId = uniqueId;
            _rootItem = rootItem;
        }

        #region Properties

        public ScreenViewMenuRootItem ScreenView
        {
            get { return _rootItem; }
        }

        public ScreenID ScreenId
        {
            get { return _screenId; }
            private set
            {
                _screenId = value;
                OnPropertyChanged("ScreenId");    
            }
        }

        public bool Show
        {
            get
            {
                return _show;
            }
            set
            {
                _show = value;
                OnPropertyChanged("Show");    
            }
        }

        #endregion

        #region Member Functions

        public void SetInitialScreenId(ScreenID screenId)
        {
            ScreenId = screenId;
        }

        #endregion

        #region Functions to Control

        /// <summary>
        /// Sends a request only; ScreenId is updated later when the network reply comes through
        /// HandleDisplay. Nothing is sent if the control is not an AssignableControl.
        /// </summary>
        public void RequestSetValue(ScreenViewMenuRootItem requestedView)
        {
            (EventAssignerControl as AssignableControl)?.Send(new ApplicationViewSelectValueEventArgs(_uniqueId, requestedView, ScreenId));
        }

        #endregion

        #region Event Handlers

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (!(e is ApplicationViewSelectListValueEventArgs argsList))
            {
                return;
            }
            UpdateFromArgs(argsList);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Entries that are missing or not alive are ignored, leaving the last known state in
        /// place.
        /// </summary>
        private void UpdateFromArgs(ApplicationViewSelectListValueEventArgs argsList)
        {
            bool changed = false;

            ApplicationViewSelectValueEventArgs args = argsList.ApplicationViewSelectList.Find(MatchRootItemFilter);
            if (args == null || !args.IsAlive)
            {
                return;
            }
            if (!_screenId.Equals(args.ScreenId))
            {
                ScreenId = args.ScreenId;
                 changed = true;
            }

            if (args.Show != _show)
            {
                Show = args.Show;
                changed = true;
            }

            // ValueChanged fires at most once per update even when both screen id and visibility
            // changed, and not at all when neither did.
            if (changed)
            {
                OnValueChanged();
            }
        }

        private void OnValueChanged()
        {
            ValueChanged?.Invoke(this, new ApplicationViewSelectionEventArgs
            {
                Show = Show,
                ScreenId = ScreenId
            });
        }

        /// <summary>
        /// Compares with ==, which for reference types is reference equality unless the type
        /// overloads it.
        /// </summary>
        private bool MatchRootItemFilter(ApplicationViewSelectValueEventArgs eventArgs)
        {
            return eventArgs.ApplicationName == ScreenView;
        }

        #endregion
    }
}
