/*
 * Runs the main-menu screen-view button. It owns an assigner control that holds the current screen
 * view, and one checkable menu item per root application view. The constructor builds the items,
 * subscribes to the control's ValueChanged and checks the item that matches the current view. When
 * the value changes, the class raises ApplicationViewSelectionChanged again and sets whether the
 * MeadowlarkTopazApplication item is enabled. UpdateMenuItems applies alive and available states
 * from a display list, with extra console-only rules for the two channel applications. Load builds
 * the assigner control and MakeInitialAssignments pairs its groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIRORA.FrontPanel.Shared.ApplicationViewController;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.MainMenuButton.AssignerConfig;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;


namespace PRIRORA.MainMenuButton.Data
{
    public class MainMenuButtonViewModel : ContainerViewModel, IMakesInitialAssignments
    {
        private readonly IEnumerable<ScreenViewMenuRootItem> _rootItems;
        private readonly List<MainMenuItemViewModel<ScreenViewMenuRootItem>> _rootMenuItems;
        private readonly MainMenuAssignerControlViewModel _currentScreenView;

        public MainMenuButtonViewModel(long uniqueId, ScreenViewMenuRootItem applicationView)
        {
            _rootItems = new List<ScreenViewMenuRootItem>
            {
                ScreenViewMenuRootItem.MeadowlarkTopazApplication,
                ScreenViewMenuRootItem.BlueRiverApplication,
                ScreenViewMenuRootItem.RaptorsApplication,
                ScreenViewMenuRootItem.Raptors128Application,
                ScreenViewMenuRootItem.USM4Shell,
            };

            AddChildren(_currentScreenView = new MainMenuAssignerControlViewModel(uniqueId, applicationView));

            _rootMenuItems = new List<MainMenuItemViewModel<ScreenViewMenuRootItem>>(_rootItems.Select(item => new MainMenuItemViewModel<ScreenViewMenuRootItem>(item)));

            CurrentScreenView.ValueChanged += OnCurrentScreenViewValueChanged;

            // Find returns the first item whose Item equals the current view, or null if none
            // does.
            var currentItem = RootMenuItems.Find(IsCurrentScreenView);

            if (currentItem != null)
            {
                currentItem.Checked = true;
            }
            else if (CurrentScreenView.ScreenView.IsAChannelView())
            {
                currentItem = RootMenuItems.Find(menuItem => menuItem.Item == ScreenViewMenuRootItem.MeadowlarkTopazApplication);

                if (currentItem != null)
                {
                    currentItem.Checked = true;
                }
            }
        }
        #region Properties

        public List<MainMenuItemViewModel<ScreenViewMenuRootItem>> RootMenuItems => _rootMenuItems;
        public MainMenuAssignerControlViewModel CurrentScreenView => _currentScreenView;

        /// <summary>
        /// Off a console the button uses Hidden, not Collapsed, so it still takes up its layout
        /// space.
        /// </summary>
        public Visibility Visibility => ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole ? Visibility.Visible : Visibility.Hidden;

        #endregion //Properties

        #region Events

        public event EventHandler<ApplicationViewSelectionEventArgs> ApplicationViewSelectionChanged;

        private void OnCurrentScreenViewValueChanged(object sender, ApplicationViewSelectionEventArgs e)
        {
            // The event fires before the MeadowlarkTopazApplication item is updated, so handlers
            // still see its old enabled state.
            ApplicationViewSelectionChanged?.Invoke(this, e);

            UpdateChannelViewMenuItem(e);
        }

        #endregion //Events

        #region Methods

        public override void Load()
        {
            base.Load();

            //Build Assigner Controls
            using (var assignerScope = new AssignerScope { Regularity = AssignerRegularity.AllScreens })
            {
                // The dictionary binds CurrentScreenView to the control name that
                // MainMenuScreenViewGroups adds to RootControlGroupId.
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { CurrentScreenView, "SelectScreenViewMenuRootItem" }
                });
            }
        }

        public void MakeInitialAssignments()
        {
            Singleton<GroupManager>.Instance.Assign(
                MainMenuScreenViewGroups.RootControlGroupId,
                MainMenuScreenViewGroups.RootFunctionGroupId
                );
        }

        public void SelectCurrentScreenView(ScreenViewMenuRootItem item)
        {
            // This only requests the change. The handler wired to ValueChanged does the forwarding
            // and the item updates, not this method.
            CurrentScreenView.RequestSetValue(item);
        }

        public void UpdateMenuItems(ApplicationViewDisplayListValueEventArgs viewDisplayListValueEventArgs)
        {

            // A display entry whose ApplicationName has no matching menu item is skipped.
            foreach (var displayValue in viewDisplayListValueEventArgs.ApplicationViewDisplayList)
            {
                var child = RootMenuItems.Find(menuItem => menuItem.Item == displayValue.ApplicationName);

                if (child != null)
                {
                    // Off a console, every matched item takes the reported alive and available
                    // values unchanged.
                    if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
                    {
                        if (displayValue.ApplicationName == ScreenViewMenuRootItem.MeadowlarkTopazApplication
                            || displayValue.ApplicationName == ScreenViewMenuRootItem.BlueRiverApplication)
                        {
                            // On the USM4 shell screen both channel applications are marked
                            // unavailable. This makes CanBeEnabled false, so they are disabled
                            // whatever the display list says.
                            if (CurrentScreenView.ScreenId == ScreenID.Usm4ShellView)
                            {
                                child.UpdateItemStates(displayValue.IsAlive, false);
                            }
                            else if (displayValue.ChannelViewLockedToScreenId != ScreenID.Screen0)
                            {
                                // A channel view locked to a screen other than Screen0 stays
                                // usable only if the current view is MeadowlarkTopazApplication or
                                // the current screen is the locked one. For example, locked to
                                // screen A while on screen B showing BlueRiverApplication gives
                                // available = false.
                                if (CurrentScreenView.ScreenView != ScreenViewMenuRootItem.MeadowlarkTopazApplication
                                    && CurrentScreenView.ScreenId != displayValue.ChannelViewLockedToScreenId)
                                {
                                    child.UpdateItemStates(displayValue.IsAlive, false);
                                }
                                else
                                {
                                    child.UpdateItemStates(displayValue.IsAlive, displayValue.IsAvailable);
                                }
                            }
                            else
                            {
                                child.UpdateItemStates(displayValue.IsAlive, displayValue.IsAvailable);
                            }
                        }
                        else
                        {
                            child.UpdateItemStates(displayValue.IsAlive, displayValue.IsAvailable);
                        }
                    }
                    else
                    {
                        child.UpdateItemStates(displayValue.IsAlive, displayValue.IsAvailable);
                    }
                }
            }
        }

        public void UpdateMenuItemVisibility(bool isVisible)
        {
            CurrentScreenView.Show = isVisible;
        }

        private void UpdateChannelViewMenuItem(ApplicationViewSelectionEventArgs e)
        {
            // The MeadowlarkTopazApplication item is turned off on the USM4 shell screen and back
            // on elsewhere. UpdateEnabled changes nothing if the item is dead or unavailable.
            if (e.ScreenId == ScreenID.Usm4ShellView)
            {
                RootMenuItems.Find(menuItem => menuItem.Item == ScreenViewMenuRootItem.MeadowlarkTopazApplication)?.UpdateEnabled(false);
            }
            else
            {
                RootMenuItems.Find(menuItem => menuItem.Item == ScreenViewMenuRootItem.MeadowlarkTopazApplication)?.UpdateEnabled(true);
            }
        }

        private bool IsCurrentScreenView(MainMenuItemViewModel<ScreenViewMenuRootItem> menuItem)
        {
            return menuItem.Item == CurrentScreenView.ScreenView;
        }

        #endregion //Methods
    }
}
