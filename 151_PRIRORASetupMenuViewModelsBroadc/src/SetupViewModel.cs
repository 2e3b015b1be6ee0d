/*
 * Builds the broadcast setup menu and the screen shown for each entry. The constructor creates one
 * view model per setup screen and stores them in a lookup keyed by menu item. It then picks which
 * items the menu lists, based on the embedded-menus setting and whether the node can shut itself
 * down. Picking a page through CurrentScreenPage raises ValueChanged, which swaps
 * CurrentSetupViewModel to the matching screen and moves the check mark. Meter-bridge detection
 * and licence changes insert or remove menu entries at run time, keeping ValidSetupEnums and
 * SetupMenuItems in step, while console-configuration progress opens and closes a modal progress
 * dialog.
 */
using PRIRORA.SetupMenu.ViewModels.Broadcast.ConsoleConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using PRIRORA.AccessControl.ViewModel;
using PRIRORA.FrontPanel.Shared.ScreenPageMenu;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.IONet.ViewModels;
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.ModalDialogLib;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation;
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using PRIRORA.SetupMenu.ViewModels.Broadcast.IOManagement;
using PRIRORA.SetupMenu.ViewModels.Broadcast.IOSetup;
using PRIRORA.SetupMenu.ViewModels.Broadcast.LayerManager;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Power;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Routing;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Showfiles;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SurfaceLock;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Connectivity;
using PRIRORA.ViewModel.ConsoleConfig;
using PRIRORA.ViewModel.Licence;
using PRIRORA.ViewModel.SignalSwitcher;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast
{
    using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    public class SetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Holds a screen for every setup item, including MeterBridgeConfiguration and MixPass,
        /// which start outside the menu and are only added later, so a screen exists before its
        /// menu entry appears.
        /// </summary>
        private readonly Dictionary<ScreenPageMenuSetupItem, ViewModel> setupScreensLookup;

        /// <summary>
        /// Id of the progress dialog opened by ApplyProgress_MeasureProgressChanged; it is reset to
        /// null once that dialog is hidden on completion.
        /// </summary>
        private Guid? _currentPluginProgressViewId;
        private ViewModel _currentSetupViewModel;
        private bool _meterBridgeScreenDetected = false;

        public SetupViewModel(QuickControlLabelsViewModel quickControlLabels)
        {
            // Sort out allowed setup items
            if (ProcessUtil.ShowEmbeddedSetupMenus)
            {
                // The embedded variant differs only by adding SurfaceLock and Power at the end;
                // the order here becomes the menu order, because SetupMenuItems is built from this
                // list.
                ValidSetupEnums = new List<ScreenPageMenuSetupItem>
                                      {
                                          ScreenPageMenuSetupItem.Options,
                                          ScreenPageMenuSetupItem.ConsoleConfiguration,
                                          ScreenPageMenuSetupItem.AccessControl,
                                          ScreenPageMenuSetupItem.LayerManager,
                                          ScreenPageMenuSetupItem.IOSetup,
                                          ScreenPageMenuSetupItem.IOManagement,
                                          ScreenPageMenuSetupItem.PathLiveSetup,
                                          ScreenPageMenuSetupItem.EventManager,
                                          ScreenPageMenuSetupItem.SignalSwitchers,
                                          ScreenPageMenuSetupItem.Routing,
                                          ScreenPageMenuSetupItem.Showfiles,
                                          ScreenPageMenuSetupItem.Presets,
                                          ScreenPageMenuSetupItem.System,
                                          ScreenPageMenuSetupItem.SurfaceLock,
                                          ScreenPageMenuSetupItem.Power
                                      };
            }
            else
            {
                ValidSetupEnums = new List<ScreenPageMenuSetupItem>
                                      {
                                          ScreenPageMenuSetupItem.Options,
                                          ScreenPageMenuSetupItem.ConsoleConfiguration,
                                          ScreenPageMenuSetupItem.AccessControl,
                                          ScreenPageMenuSetupItem.LayerManager,
                                          ScreenPageMenuSetupItem.IOSetup,
                                          ScreenPageMenuSetupItem.IOManagement,
                                          ScreenPageMenuSetupItem.PathLiveSetup,
                                          ScreenPageMenuSetupItem.EventManager,
                                          ScreenPageMenuSetupItem.SignalSwitchers,
                                          ScreenPageMenuSetupItem.Routing,
                                          ScreenPageMenuSetupItem.Showfiles,
                                          ScreenPageMenuSetupItem.Presets,
                                          ScreenPageMenuSetupItem.System
                                      };
            }
            // Can not shut down?  Remove this option.
            if (NetworkGroupManager.Instance.CanPerformSelfShutdown() == false)
            {
                // This removal runs before SetupMenuItems is built, so the two lists start with
                // the same items in the same order. In the non-embedded list Power is absent and
                // Remove does nothing.
                ValidSetupEnums.Remove(ScreenPageMenuSetupItem.Power);
            }

            // Load remotes database and logical devices.
            RemoteDevicesViewModel remoteDevices = new RemoteDevicesViewModel(true);
            // Both remoteDevices and logicalDevices are shared: the same instances are passed to
            // IoSetupViewModel and IoManagementViewModel below.
            var logicalDevices = new LogicalDevicesViewModel();
            AddChildren(remoteDevices, logicalDevices);

            // Setup Screens
            setupScreensLookup = new Dictionary<ScreenPageMenuSetupItem, ViewModel>
          {
             { ScreenPageMenuSetupItem.Options, Options = new OptionsViewModel() },
             { ScreenPageMenuSetupItem.ConsoleConfiguration, ConsoleConfiguration = new ConsoleConfigurationViewModel(new PathTypeDetailsCreator()) },
             { ScreenPageMenuSetupItem.MeterBridgeConfiguration, MeterBridgeConfiguration = new MeterBridgeConfigurationViewModel() },
             { ScreenPageMenuSetupItem.AccessControl, AccessControl = new AccessControlViewModel() },
             { ScreenPageMenuSetupItem.LayerManager, LayerManager = new LayerManagerViewModel() },
             { ScreenPageMenuSetupItem.IOSetup, IOSetup = new IoSetupViewModel(remoteDevices, quickControlLabels) },
             { ScreenPageMenuSetupItem.IOManagement, IOManagement = new IoManagementViewModel(remoteDevices, logicalDevices) },
             { ScreenPageMenuSetupItem.PathLiveSetup, PathLiveSetup = new PathLiveSetupViewModel() },
             { ScreenPageMenuSetupItem.EventManager, EventManager = new EventManagerViewModel(quickControlLabels)},
             { ScreenPageMenuSetupItem.SignalSwitchers, SignalSwitchers = new SignalSwitchersViewModel() },
             { ScreenPageMenuSetupItem.Routing, Routing = new RoutingViewModel()},
             { ScreenPageMenuSetupItem.MixPass, MixPassManager = new MixPassManagerViewModel() },
             { ScreenPageMenuSetupItem.Showfiles, Showfiles = new BroadcastShowfilesViewModel() },
             { ScreenPageMenuSetupItem.Presets, Presets = new PresetsFileManagerViewModel() },
             { ScreenPageMenuSetupItem.System, System = new SystemViewModel() },
             { ScreenPageMenuSetupItem.SurfaceLock, SurfaceLock = new SurfaceLockViewModel() },
             { ScreenPageMenuSetupItem.Power, Power = new PowerViewModel() }
          };
            
            // Every screen becomes a child whether or not its item is currently listed in the
            // menu.
            AddChildren(setupScreensLookup.Values);

            // CurrentScreenPage is assigned inside the argument list, so it exists before its
            // ValueChanged handler is attached below.
            AddChildren(CurrentScreenPage = new EnumAssignerControlViewModel<ScreenPageMenuSetupItem>(),
                        SystemDriveSpaceViewModel.Instance,
                        ConnectivitySettingsViewModel.Instance);

            // Update view when screen changed
            CurrentScreenPage.ValueChanged += CurrentScreenPage_CurrentValueChanged;

            // Update disk space in showfiles and presets
            SystemDriveSpaceViewModel.Instance.DriveSpacedChanged += Showfiles.OnDriveSpaceChanged;
            // One drive-space source feeds both Showfiles and Presets.
            SystemDriveSpaceViewModel.Instance.DriveSpacedChanged += Presets.OnDriveSpaceChanged;

            // Each progress report from console-configuration sync is routed to the modal progress
            // dialog handler.
            ConsoleConfiguration.ApplySyncProgress.MeasureProgress += ApplyProgress_MeasureProgressChanged;

            // setup for menu
            SetupMenuItems = new ObservableCollection<ScreenPageMenuItemViewModel<ScreenPageMenuSetupItem>>(ValidSetupEnums.Select(item => new ScreenPageMenuItemViewModel<ScreenPageMenuSetupItem>(item)).ToList());

            // ScreensDetected is subscribed through the type name, not the
            // MeterBridgeConfiguration instance, so it is a static event and this subscription is
            // not tied to that instance.
            MeterBridgeConfigurationViewModel.ScreensDetected += OnScreensDetected;

            // Show the mix pass menu item when licensed
            LicensedFeaturesViewModel.Instance.LicensedFeaturesChanged += LicensedFeaturesChangedAction;
        }

        /// <summary>
        /// Updated by OnScreensDetected; true when the last detection reported at least one meter
        /// bay.
        /// </summary>
        public bool MeterBridgeScreenDetected
        {
            get => _meterBridgeScreenDetected;
            private set => _meterBridgeScreenDetected = value;
        }

        public EnumAssignerControlViewModel<ScreenPageMenuSetupItem> CurrentScreenPage { get; }

        /// <summary>
        /// The screen shown for the selected page, or null when the selected value has no entry in
        /// setupScreensLookup.
        /// </summary>
        public ViewModel CurrentSetupViewModel
        {
            get { return _currentSetupViewModel; }
            set
            {
                // Skips the change notification when the same screen is assigned again.
                if (_currentSetupViewModel == value)
                {
                    return;
                }
                _currentSetupViewModel = value;
                OnPropertyChanged("CurrentSetupViewModel");
            }
        }

        /// <summary>
        /// Routes the request through the assigner control rather than setting
        /// CurrentSetupViewModel directly; the displayed screen follows from the resulting
        /// ValueChanged event.
        /// </summary>
        public void SetCurrentScreenPageSetupItem(ScreenPageMenuSetupItem item)
        {
            CurrentScreenPage.RequestSetValue(item);
        }

        public OptionsViewModel Options { get; }

        public ConsoleConfigurationViewModel ConsoleConfiguration { get; }

        public MeterBridgeConfigurationViewModel MeterBridgeConfiguration { get; }

        public AccessControlViewModel AccessControl { get; }

        public LayerManagerViewModel LayerManager { get; }

        public IoSetupViewModel IOSetup { get; }

        public IoManagementViewModel IOManagement { get; }

        public PathLiveSetupViewModel PathLiveSetup { get; }

        public EventManagerViewModel EventManager { get; }

        public SignalSwitchersViewModel SignalSwitchers { get; }

        public RoutingViewModel Routing { get; }

        public MixPassManagerViewModel MixPassManager { get; }

        public BroadcastShowfilesViewModel Showfiles { get; }

        public PresetsFileManagerViewModel Presets { get; }

        public SystemViewModel System { get; }

        public SurfaceLockViewModel SurfaceLock { get; }

        public PowerViewModel Power { get; }

        /// <summary>
        /// Kept index-aligned with SetupMenuItems; AddMenuItemAfter relies on that by inserting
        /// into both at the same index.
        /// </summary>
        public List<ScreenPageMenuSetupItem> ValidSetupEnums { get; }

        public ObservableCollection<ScreenPageMenuItemViewModel<ScreenPageMenuSetupItem>> SetupMenuItems { get; private set; }

        #region ILoadsInAssignerScope Members

        /// <summary>
        /// Registers four controls with the scope under fixed names, then lets the child view
        /// models load into the same scope.
        /// </summary>
        public void LoadInScope(AssignerScope scope)
        {
            scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                            {
                                                { CurrentScreenPage, "SelectScreenPageMenuSetupItem" },
                                                { Showfiles, "ShowfilesSetupControl"},
                                                { Presets, "PresetsSetupControl"},
                                                { SystemDriveSpaceViewModel.Instance, "DrivespaceControl"}
                                            });
            LoadAllScopedChildren(scope);
        }

        #endregion

        /// <summary>
        /// TryGetValue leaves lookups for unknown items harmless: an item without a screen yields
        /// null instead of throwing.
        /// </summary>
        private void UpdateCurrentSetupViewModel()
        {
            CurrentSetupViewModel = setupScreensLookup.TryGetValue(CurrentScreenPage.Value, out ViewModel screen)
                                       ? screen
                                       : null;
        }

        /// <summary>
        /// Keeps exactly one menu item checked, the one matching the new value; if the value is not
        /// in the menu, none is checked.
        /// </summary>
        public void CurrentScreenPage_CurrentValueChanged(object sender, EventArgs e)
        {
            UpdateCurrentSetupViewModel();

            foreach (var item in SetupMenuItems)
            {
                item.Checked = item.Item == CurrentScreenPage.Value;
            }
        }

        /// <summary>
        /// A report with Complete set while a dialog id is held hides that dialog and clears the
        /// id. Other reports open a "CONFIGURING CONSOLE" progress dialog on all app components and
        /// store its id for the later hide.
        /// </summary>
        private void ApplyProgress_MeasureProgressChanged(object sender, ApplyProgressEventArgs e)
        {
            if (_currentPluginProgressViewId != null && e.Complete)
            {
                Singleton<ModalDialog>.Instance.DialogManager.HideDialog(_currentPluginProgressViewId.GetValueOrDefault());
                _currentPluginProgressViewId = null;
            }
            else
            {
                _currentPluginProgressViewId = Singleton<ModalDialog>.Instance.DialogManager.ShowDialog(new RequestData(DialogType.Progress, "CONFIGURING CONSOLE", "Please Wait", NetworkDisplayScope.AllComponents, RequestData.AllAppComponents()));
            }
        }

        /// <summary>
        /// The handler reacts only when the arguments are MbConfigValueEventArgs; other argument
        /// types are ignored.
        /// </summary>
        private void OnScreensDetected(object sender, EventArgs e)
        {
            MbConfigValueEventArgs args = e as MbConfigValueEventArgs;
            if (args != null)
            {
               // A configuration with, for example, two bays gives true and adds the menu entry. A
               // configuration with zero bays gives false and removes it.
               MeterBridgeScreenDetected = args.MeterConfig.Bays.Any();
               if (MeterBridgeScreenDetected)
               {
                  // Add meter bridge configuration after console configuration
                  AddMenuItemAfter(ScreenPageMenuSetupItem.ConsoleConfiguration, ScreenPageMenuSetupItem.MeterBridgeConfiguration);
               }
               else
               {
                  // Remove meter bridge configuration
                  RemoveMenuItem(ScreenPageMenuSetupItem.MeterBridgeConfiguration);
               }
            }
        }

        /// <summary>
        /// The check is made against LicensedFeature.SurfaceLock. When it is reported licensed,
        /// MixPass is inserted after Routing, and otherwise it is removed. Repeated events are
        /// harmless because both helpers check ValidSetupEnums first.
        /// </summary>
        private void LicensedFeaturesChangedAction(object sender, EventArgs e)
        {
            if (SystemSettingsViewer.TheSettingsViewer.LicenceViewer.GetLicensedFeatures().IsFeatureLicensed(LicensedFeature.SurfaceLock))
            {
                AddMenuItemAfter(ScreenPageMenuSetupItem.Routing, ScreenPageMenuSetupItem.MixPass);
            }
            else
            {
                RemoveMenuItem(ScreenPageMenuSetupItem.MixPass);
            }
        }

        /// <summary>
        /// Inserts newItem right after previousItem in both ValidSetupEnums and SetupMenuItems.
        /// Calling it again for an item already present does nothing, so duplicates are avoided.
        /// </summary>
        private void AddMenuItemAfter(ScreenPageMenuSetupItem previousItem, ScreenPageMenuSetupItem newItem)
        {
            if (!ValidSetupEnums.Contains(newItem))  //add item if not already added
            {
                // IndexOf returns -1 when previousItem is missing, giving index 0. Example: with
                // ConsoleConfiguration at position 1, index is 2 and MeterBridgeConfiguration
                // lands third.
                var index = ValidSetupEnums.IndexOf(previousItem) + 1;
                if (index > 0)
                {
                    ValidSetupEnums.Insert(index, newItem);
                    SetupMenuItems.Insert(index, new ScreenPageMenuItemViewModel<ScreenPageMenuSetupItem>(newItem));
                }
                else
                {
                    // Reached only when previousItem is not in ValidSetupEnums; the insert needs
                    // an anchor item to position against.
                    throw new InvalidOperationException("Invalid setup enum item");
                }
            }
        }

        /// <summary>
        /// Removes the item from both lists. The menu entry is looked up by its Item rather than by
        /// index, so it is found even if the lists have drifted apart.
        /// </summary>
        private void RemoveMenuItem(ScreenPageMenuSetupItem setupItem)
        {
            if (ValidSetupEnums.Contains(setupItem))  //remove item in the menu
            {
                ValidSetupEnums.Remove(setupItem);
                var item = SetupMenuItems.FirstOrDefault(menuItem => menuItem.Item == setupItem);
                if (item != null)
                {
                    SetupMenuItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Only toggles Enabled on the current menu entries: items outside the allowed set stay
        /// listed but are disabled, and no entries are added or removed.
        /// </summary>
        public void OnAllowedSetupItemsChangedEvent(object sender, EnumHashSetEventArgs<ScreenPageMenuSetupItem> e)
        {
            HashSet<ScreenPageMenuSetupItem> allowedItems = e.EnumHashSet;

            foreach (var item in SetupMenuItems)
            {
                item.Enabled = allowedItems.Contains(item.Item);
            }
        }
    }
}
