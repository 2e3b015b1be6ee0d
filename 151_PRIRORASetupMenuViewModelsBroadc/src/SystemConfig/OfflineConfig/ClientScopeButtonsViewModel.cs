/*
 * Holds the client scope selection for the offline config screen: one of three client data types
 * (audio database, Tempest engine, control surface), chosen by button commands, plus a separate
 * link scope on/off flag. Each data type command stores the type and calls UpdateSelections. That
 * call refreshes the three derived Selected properties and raises ClientScopeChanged with the
 * current type. The link scope command only flips its flag and notifies that property, without
 * raising ClientScopeChanged.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.SetupMenu.ViewModels.Broadcast;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class ClientScopeButtonsViewModel : ViewModel
    {
        #region Private members
        private bool _linkScopeSelected;
        private ClientDataType _selectedClientDataType;
        /// <summary>
        /// Backing delegate for the explicitly implemented ClientScopeChanged event;
        /// UpdateSelections invokes it directly.
        /// </summary>
        private EventHandler<ClientDataTypeEventArgs> ClientScopeChangedHandler;
        private bool _linkScopeIsVisible;

        private ICommand _toggleLinkScopeCmd;
        private ICommand _toggleIoDatabaseCmd;
        private ICommand _toggleTemptestEngineCmd;
        private ICommand _toggleSurfaceCmd;
        #endregion // Private members

        #region Construction
        public ClientScopeButtonsViewModel()
            : base()
        {
            InitCommands();
            // Don't show the link scope button on the console.
            LinkScopeIsVisible = !ProcessUtil.IsOnAConsole;
        }
        #endregion // Construction

        #region Public events
        public event EventHandler<ClientDataTypeEventArgs> ClientScopeChanged
        {
            add
            {
                this.ClientScopeChangedHandler += value;
            }
            remove
            {
                this.ClientScopeChangedHandler -= value;
            }
        }
        #endregion // Public events

        #region Public properties
        /// <summary>
        /// Read-only, it starts as the enum's default value and changes only through the data type
        /// commands.
        /// </summary>
        public ClientDataType SelectedClientDataType
        {
            get
            {
                return _selectedClientDataType;
            }
        }

        /// <summary>
        /// Set once in the constructor and raises no PropertyChanged, so it stays fixed for the
        /// object's lifetime.
        /// </summary>
        public bool LinkScopeIsVisible
        {
            get
            {
                return _linkScopeIsVisible;
            }
            private set
            {
                _linkScopeIsVisible = value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so toggling twice gives two
        /// notifications and assigning the same value gives none.
        /// </summary>
        public bool LinkScopeSelected
        {
            get
            {
                return _linkScopeSelected;
            }
            set
            {
                if (value != _linkScopeSelected)
                {
                    _linkScopeSelected = value;
                    OnPropertyChanged("LinkScopeSelected");
                }
            }
        }

        /// <summary>
        /// The three Selected flags are computed from _selectedClientDataType and raise nothing
        /// themselves; UpdateSelections announces them together, and at most one of them is true at
        /// a time.
        /// </summary>
        public bool IoDatabaseSelected
        {
            get
            {
                return _selectedClientDataType == ClientDataType.AudioDatabase;
            }
        }

        public bool TempestEngineSelected
        {
            get
            {
                return _selectedClientDataType == ClientDataType.TempestEngine;
            }
        }

        public bool SurfaceSelected
        {
            get
            {
                return _selectedClientDataType == ClientDataType.ControlSurface;
            }
        }

        /// <summary>
        /// Raises the notifications and the event even when the selection has not changed;
        /// OfflineConfigViewModel calls it once after subscribing its listeners, so they all
        /// receive the initial scope.
        /// </summary>
        public void UpdateSelections()
        {
            OnPropertyChanged("IoDatabaseSelected");
            OnPropertyChanged("TempestEngineSelected");
            OnPropertyChanged("SurfaceSelected");

            if (ClientScopeChangedHandler != null)
            {
                ClientScopeChangedHandler(this, new ClientDataTypeEventArgs { DataType = _selectedClientDataType });
            }
        }

        #endregion // Public properties

        #region Public commands
        public ICommand ToggleLinkScopeCmd
        {
            get
            {
                return _toggleLinkScopeCmd;
            }
            private set
            {
                _toggleLinkScopeCmd = value;
            }
        }

        public ICommand ToggleIoDatabaseCmd
        {
            get
            {
                return _toggleIoDatabaseCmd;
            }
            private set
            {
                _toggleIoDatabaseCmd = value;
            }
        }

        public ICommand ToggleTemptestEngineCmd
        {
            get
            {
                return _toggleTemptestEngineCmd;
            }
            private set
            {
                _toggleTemptestEngineCmd = value;
            }
        }

        public ICommand ToggleSurfaceCmd
        {
            get
            {
                return _toggleSurfaceCmd;
            }
            private set
            {
                _toggleSurfaceCmd = value;
            }
        }
        #endregion // Public commands

        #region Private stuff
        private void InitCommands()
        {
            // Every handler ignores the command parameter. The data type commands select instead
            // of flipping, so pressing an already selected button keeps it selected and raises
            // ClientScopeChanged again.
            ToggleLinkScopeCmd = new SimpleCommand
            {
                ExecuteDelegate = ToggleLinkScope
            };

            ToggleIoDatabaseCmd = new SimpleCommand
            {
                ExecuteDelegate = ToggleIoDatabase
            };

            ToggleTemptestEngineCmd = new SimpleCommand
            {
                ExecuteDelegate = ToggleTempestEngine
            };

            ToggleSurfaceCmd = new SimpleCommand
            {
                ExecuteDelegate = ToggleSurface
            };
        }

        /// <summary>
        /// Stores the type before calling UpdateSelections, so the derived flags and the event
        /// argument both see the new value.
        /// </summary>
        private void SelectClientDataType(ClientDataType type)
        {
            _selectedClientDataType = type;

            UpdateSelections();
        }

        /// <summary>
        /// Goes through the LinkScopeSelected setter so the change raises PropertyChanged.
        /// </summary>
        private void ToggleLinkScope()
        {
            LinkScopeSelected = !LinkScopeSelected;
        }

        #region Command handlers
        private void ToggleLinkScope(object param)
        {
            ToggleLinkScope();
        }

        private void ToggleIoDatabase(object param)
        {
            SelectClientDataType(ClientDataType.AudioDatabase);
        }

        private void ToggleTempestEngine(object param)
        {
            SelectClientDataType(ClientDataType.TempestEngine);
        }

        private void ToggleSurface(object param)
        {
            SelectClientDataType(ClientDataType.ControlSurface);
        }
        #endregion // Command handlers

        #endregion // Private stuff
    }
}
