/*
 * Tracks which template mode a browser is in: a single load mode (system, user or none) and a
 * separate manage-user-templates flag, plus which of these may currently be switched on. The three
 * commands toggle the modes. Each Set...ModeOn method acts only when its mode is available,
 * informs the command handler, and always recomputes availability through UpdateModesAvailability,
 * even when the request was ignored. Availability depends on the global allowed flag,
 * user-template visibility, manage authorisation and the other active modes. Load-mode changes
 * raise LoadTemplatesModeActiveChanged and manage-mode changes raise
 * ManageTemplatesModeActiveChanged, along with property-changed notifications.
 */
using System;
using System.Windows.Input;

using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;
using PRIRORA.GUIUtils;
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class TemplatesViewModel : ViewModel
    {
        #region enums and static fields
        /// <summary>
        /// Held in one field, so system and user load modes can never be active together; None is
        /// the initial value.
        /// </summary>
        private enum TemplatesLoadMode
        {
            None,
            LoadSystem,
            LoadUser,
        }
        #endregion

        #region constructor / destructor
        /// <summary>
        /// userTemplatesModeVisible is fixed here, since its setter is private and is not called
        /// anywhere else.
        /// </summary>
        public TemplatesViewModel(IFileSystemCommandHandler cmdHandler, bool userTemplatesModeVisible)
        {
            commandHandler = cmdHandler;
            UserTemplatesModeVisible = userTemplatesModeVisible;

            ShowSystemTemplatesCommand = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = ExecuteShowSystemTemplates };
            ShowUserTemplatesCommand = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = ExecuteShowUserTemplates };
            ManageUserTemplatesCommand = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = ExecuteManageUserTemplates };

            // All availability flags start false, so without this first recompute no mode could
            // ever be switched on.
            SetAnyTemplatesModeCommandsAllowed(true);
        }
        #endregion
        #region event handlers and status changed notification events
        /// <summary>
        /// Subscribing uses a compare-exchange loop: it reads the current delegate, builds the
        /// combined one, and stores it only if the field still holds what was read, otherwise it
        /// retries with the newer value, so concurrent subscriptions are not lost.
        /// </summary>
        public event EventHandler LoadTemplatesModeActiveChanged
        {
            add
            {
                EventHandler handler = loadTemplatesModeActiveChanged;
                EventHandler assumedValue;
                do
                {
                    assumedValue = handler;
                    EventHandler newValue = (EventHandler)Delegate.Combine(assumedValue, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref loadTemplatesModeActiveChanged, newValue, assumedValue);
                } while (handler != assumedValue);
            }

            // Removal uses the same retry loop with Delegate.Remove.
            remove
            {
                EventHandler handler = loadTemplatesModeActiveChanged;
                EventHandler assumedValue;
                do
                {
                    assumedValue = handler;
                    EventHandler newValue = (EventHandler)Delegate.Remove(assumedValue, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref loadTemplatesModeActiveChanged, newValue, assumedValue);
                } while (handler != assumedValue);
            }
        }

        /// <summary>
        /// Same lock-free add/remove pattern as the load-mode event, on its own field.
        /// </summary>
        public event EventHandler ManageTemplatesModeActiveChanged
        {
            add
            {
                EventHandler handler = manageTemplatesModeActiveChanged;
                EventHandler assumedValue;
                do
                {
                    assumedValue = handler;
                    EventHandler newValue = (EventHandler)Delegate.Combine(assumedValue, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref manageTemplatesModeActiveChanged, newValue, assumedValue);
                } while (handler != assumedValue);
            }

            remove
            {
                EventHandler handler = manageTemplatesModeActiveChanged;
                EventHandler assumedValue;
                do
                {
                    assumedValue = handler;
                    EventHandler newValue = (EventHandler)Delegate.Remove(assumedValue, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref manageTemplatesModeActiveChanged, newValue, assumedValue);
                } while (handler != assumedValue);
            }
        }
        #endregion
        #region public properties
        public ICommand ShowSystemTemplatesCommand
        {
            get
            {
                return this.showSystemTemplatesCommand;
            }
            private set
            {
                this.showSystemTemplatesCommand = value;
            }
        }

        public ICommand ShowUserTemplatesCommand
        {
            get
            {
                return this.showUserTemplatesCommand;
            }
            private set
            {
                this.showUserTemplatesCommand = value;
            }
        }

        public ICommand ManageUserTemplatesCommand
        {
            get
            {
                return this.manageUserTemplatesCommand;
            }
            private set
            {
                this.manageUserTemplatesCommand = value;
            }
        }

        public bool AnyTemplatesModeCommandsAllowed
        {
            get
            {
                return this.anyTemplatesModeCommandsAllowed;
            }
            private set
            {
                this.anyTemplatesModeCommandsAllowed = value;
            }
        }

        public bool ManageUserTemplatesModeAuthorised
        {
            get
            {
                return this.manageUserTemplatesModeAuthorised;
            }
            private set
            {
                this.manageUserTemplatesModeAuthorised = value;
            }
        }

        public bool UserTemplatesModeVisible
        {
            get
            {
                return this.userTemplatesModeVisible;
            }
            private set
            {
                this.userTemplatesModeVisible = value;
            }
        }

        private string SystemTemplatesDirPath 
        {
            get { return this.systemTemplatesDirPath; }
            set { this.systemTemplatesDirPath = value; }
        }
        #endregion
        #region public methods

        /// <summary>
        /// Each availability setter notifies only on an actual change.
        /// </summary>
        public bool LoadSystemTemplatesModeAvailable
        {
            get
            {
                return this.loadSystemTemplatesModeAvailable;
            }
            private set
            {
                if (this.loadSystemTemplatesModeAvailable != value)
                {
                    this.loadSystemTemplatesModeAvailable = value;
                    this.OnPropertyChanged("LoadSystemTemplatesModeAvailable");
                }
            }
        }

        public bool LoadUserTemplatesModeAvailable
        {
            get
            {
                return this.loadUserTemplatesModeAvailable;
            }
            private set
            {
                if (this.loadUserTemplatesModeAvailable != value)
                {
                    this.loadUserTemplatesModeAvailable = value;
                    this.OnPropertyChanged("LoadUserTemplatesModeAvailable");
                }
            }
        }

        public bool ManageUserTemplatesModeAvailable
        {
            get
            {
                return this.manageUserTemplatesModeAvailable;
            }
            private set
            {
                if (this.manageUserTemplatesModeAvailable != value)
                {
                    this.manageUserTemplatesModeAvailable = value;
                    this.OnPropertyChanged("ManageUserTemplatesModeAvailable");
                }
            }
        }

        /// <summary>
        /// Both load-mode flags are derived from activeLoadMode, and SetActiveLoadMode notifies for
        /// both.
        /// </summary>
        public bool LoadSystemTemplatesModeActive
        {
            get { return this.activeLoadMode == TemplatesViewModel.TemplatesLoadMode.LoadSystem; }
        }

        public bool LoadUserTemplatesModeActive
        {
            get { return this.activeLoadMode == TemplatesViewModel.TemplatesLoadMode.LoadUser; }
        }

        public bool ManageUserTemplatesModeActive
        {
            get
            {
                return this.manageUserTemplatesModeActive;
            }
            // On change, the manage event is raised before PropertyChanged.
            private set
            {
                if (this.manageUserTemplatesModeActive != value)
                {
                    this.manageUserTemplatesModeActive = value;
                    this.RaiseManageTemplatesModeActiveChanged();
                    this.OnPropertyChanged("ManageUserTemplatesModeActive");
                }
            }
        }

        public bool NoTemplatesModeActive
        {
            get { return !LoadSystemTemplatesModeActive && !ManageUserTemplatesModeActive && !LoadUserTemplatesModeActive; }
        }

        /// <summary>
        /// Turning the mode off also requires it to be available; while
        /// AnyTemplatesModeCommandsAllowed is false, a call with false leaves an active system mode
        /// on.
        /// </summary>
        public void SetLoadSystemTemplatesModeOn(bool on)
        {
            if (LoadSystemTemplatesModeAvailable)
            {
                SetActiveLoadMode(on ? TemplatesViewModel.TemplatesLoadMode.LoadSystem : TemplatesViewModel.TemplatesLoadMode.None);
                // Both load modes report to the handler for the PluginBrowser pane, while the
                // manage mode reports for FileBrowser.
                commandHandler.SetSystemTemplatesMode(BrowserPaneType.PluginBrowser, on);
            }

            UpdateModesAvailability();
        }

        public void SetLoadUserTemplatesModeOn(bool on)
        {
            if (LoadUserTemplatesModeAvailable)
            {
                // Passing false sets the load mode to None whichever load mode was active; passing
                // true while system mode is active switches straight to user mode, and only
                // SetUserTemplatesMode is called.
                SetActiveLoadMode(on ? TemplatesViewModel.TemplatesLoadMode.LoadUser : TemplatesViewModel.TemplatesLoadMode.None);
                commandHandler.SetUserTemplatesMode(BrowserPaneType.PluginBrowser, on);
            }

            UpdateModesAvailability();
        }

        public void SetManageUserTemplatesModeOn(bool on)
        {
            // Availability already includes visibility, so the extra check changes nothing while
            // both are in step.
            if (UserTemplatesModeVisible && ManageUserTemplatesModeAvailable)
            {
                ManageUserTemplatesModeActive = on;
                commandHandler.SetUserTemplatesMode(BrowserPaneType.FileBrowser, on);
            }

            UpdateModesAvailability();
        }

        public void UpdateSystemTemplatesDirPath(string path)
        {
            // After storing the path, any active modes are switched off. The else-if is enough
            // because at most one load mode can be active.
            SystemTemplatesDirPath = path;

            if(LoadSystemTemplatesModeActive)
            {
                SetLoadSystemTemplatesModeOn(false);
            }
            else if(LoadUserTemplatesModeActive)
            {
                SetLoadUserTemplatesModeOn(false);
            }

            if (ManageUserTemplatesModeActive)
            {
                SetManageUserTemplatesModeOn(false);
            }
        }

        public void SetManageUserTemplatesModeAuthorised(bool allowed)
        {
            // Manage mode is turned off before the authorisation changes, because turning it off
            // needs the mode to be available, and availability requires authorisation.
            if (ManageUserTemplatesModeActive)
            {
                SetManageUserTemplatesModeOn(false);
            }

            ManageUserTemplatesModeAuthorised = allowed;
            UpdateModesAvailability();
        }

 
        /// <summary>
        /// Also used by the constructor to compute the initial availability.
        /// </summary>
        public void SetAnyTemplatesModeCommandsAllowed(bool allowed)
        {
            AnyTemplatesModeCommandsAllowed = allowed;
            UpdateModesAvailability();
        }
        #endregion
        #region private / protected methods
        private void ToggleLoadSystemTemplatesMode(object parameter)
        {
            SetLoadSystemTemplatesModeOn(!LoadSystemTemplatesModeActive);
        }

        private void ToggleLoadUserTemplatesMode(object parameter)
        {
            SetLoadUserTemplatesModeOn(!LoadUserTemplatesModeActive);
        }

        private void ToggleManageUserTemplatesMode(object parameter)
        {
            SetManageUserTemplatesModeOn(!ManageUserTemplatesModeActive);
        }

        private void UpdateModesAvailability()
        {
            // System load and manage exclude each other: with commands allowed, an active manage
            // mode makes system load unavailable, and an active system load makes manage
            // unavailable. User load and manage may be active together.
            LoadSystemTemplatesModeAvailable = AnyTemplatesModeCommandsAllowed && !this.ManageUserTemplatesModeActive;
            LoadUserTemplatesModeAvailable = AnyTemplatesModeCommandsAllowed && UserTemplatesModeVisible;
            ManageUserTemplatesModeAvailable = UserTemplatesModeVisible && AnyTemplatesModeCommandsAllowed && ManageUserTemplatesModeAuthorised && !this.LoadSystemTemplatesModeActive;
        }

        private void RaiseLoadTemplatesModeActiveChanged()
        {
            // The handler is copied once so the null check and the call see the same delegate.
            EventHandler handler = loadTemplatesModeActiveChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseManageTemplatesModeActiveChanged()
        {
            EventHandler handler = manageTemplatesModeActiveChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Nothing happens when the mode is unchanged. Otherwise both Active properties are
        /// notified, since leaving one load mode and entering the other changes both.
        /// </summary>
        private void SetActiveLoadMode(TemplatesViewModel.TemplatesLoadMode mode)
        {
            if (mode != this.activeLoadMode)
            {
                this.activeLoadMode = mode;
                this.OnPropertyChanged("LoadUserTemplatesModeActive");
                this.OnPropertyChanged("LoadSystemTemplatesModeActive");
                this.RaiseLoadTemplatesModeActiveChanged();
            }
        }
        #endregion

        private bool loadSystemTemplatesModeAvailable;
        private bool loadUserTemplatesModeAvailable;
        private bool manageUserTemplatesModeAvailable;
        private TemplatesViewModel.TemplatesLoadMode activeLoadMode;
        private bool manageUserTemplatesModeActive;
        private readonly IFileSystemCommandHandler commandHandler;
        private EventHandler loadTemplatesModeActiveChanged;
        private EventHandler manageTemplatesModeActiveChanged;
        private ICommand showSystemTemplatesCommand;
        private ICommand showUserTemplatesCommand;
        private ICommand manageUserTemplatesCommand;
        private bool anyTemplatesModeCommandsAllowed;
        private bool manageUserTemplatesModeAuthorised;
        private bool userTemplatesModeVisible;
        private string systemTemplatesDirPath;

        /// <summary>
        /// The command parameter is passed through, but the toggle methods ignore it.
        /// </summary>
        private void ExecuteShowSystemTemplates(object parameter)
        {
            ToggleLoadSystemTemplatesMode(parameter);
        }

        private void ExecuteShowUserTemplates(object parameter)
        {
            ToggleLoadUserTemplatesMode(parameter);
        }

        private void ExecuteManageUserTemplates(object parameter)
        {
            ToggleManageUserTemplatesMode(parameter);
        }
    }
}
