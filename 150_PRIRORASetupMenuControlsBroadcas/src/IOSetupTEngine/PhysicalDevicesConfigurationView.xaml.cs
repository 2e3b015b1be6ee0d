/*
 * Shows a list of physical devices whose order follows a system-wide sorting setting, with a menu
 * for choosing that sort and a selector for device detail templates. On Loaded the view takes the
 * ListCollectionView behind the PhysicalDevices resource and applies the current setting. After
 * that it applies the setting again whenever the bound view model raises SortingTypeChanged.
 * Picking a sorting menu item writes the new type back to the setting, but only when press and
 * release land on the same item. The two IComparer classes give ordinal name order and
 * type-then-name order.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.SetupMenu.ViewModels.Broadcast.IOSetup.PhysicalDevicesConfiguration;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TempestUtils;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    public partial class PhysicalDevicesConfigurationView : UserControl
    {
        public PhysicalDevicesConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared, stateless comparers: one instance of each serves every view, and SetSortingType
        /// swaps them into the collection view.
        /// </summary>
        private readonly static IComparer DeviceNameSorter = new DeviceNameSorter();
        private readonly static IComparer DeviceTypeSorter = new DeviceTypeSorter();

        /// <summary>
        /// Set on Loaded from the PhysicalDevices resource and null until then, which
        /// SetSortingType asserts against.
        /// </summary>
        private System.Windows.Data.ListCollectionView _physicalDevices;
        /// <summary>
        /// Menu item that got the latest press; a release applies a sort only when it lands on this
        /// same item, and the field is then cleared.
        /// </summary>
        private object _objectDownOnMe;

        #region "EventHandlers"
        private void PhysicalDevicesConfigurationView_OnLoaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Data.CollectionViewSource _cvs = 
                (System.Windows.Data.CollectionViewSource) Resources["PhysicalDevices"];
            // The cast needs the resource's source to be a list, since ListCollectionView is the
            // view type that exposes CustomSort.
            _physicalDevices = (System.Windows.Data.ListCollectionView) _cvs.View;

            // Applies the stored order at once, so the list is sorted before any
            // SortingTypeChanged arrives.
            SetSortingType();
        }

        private void PhysicalDevicesConfigurationView_OnDataContextChanged(
            object sender, DependencyPropertyChangedEventArgs e)
        {
            PhysicalDevicesConfigurationViewModel oldModel =
                e.OldValue as PhysicalDevicesConfigurationViewModel;
            if (oldModel != null)
            {
                // Unhooking the old view model stops it from re-sorting this view after the
                // DataContext has moved on.
                oldModel.SortingTypeChanged -= DataContext_OnSortingTypeChanged;
            }
            PhysicalDevicesConfigurationViewModel newModel =
                e.NewValue as PhysicalDevicesConfigurationViewModel;
            if (newModel != null)
            {
                newModel.SortingTypeChanged += DataContext_OnSortingTypeChanged;
            }
        }

        private void DataContext_OnSortingTypeChanged(object sender, EventArgs eventArgs)
        {
            // Invoke runs SetSortingType synchronously on the UI thread, so the collection view is
            // changed only on the thread that owns it, whichever thread raised the event.
            Dispatcher.Invoke(SetSortingType);
        }

        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            // Reads OriginalSource so the handler can sit on a parent element; clicks that do not
            // come from a Button are ignored.
            if (e.OriginalSource is Button button)
            {
                // Anchors the button's own context menu to its left side before opening it.
                button.ContextMenu.Placement = PlacementMode.Left;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }
        #endregion "EventHandlers"
        
        private void SetSortingType()
        {
            PriroraAssert.Assert(_physicalDevices != null);
            
            // Enum values not listed below leave CustomSort as it was.
            switch (SystemSettingsViewer.TheSettingsViewer.DanteDeviceListSorting.GetValue())
            {
                case DeviceListSortingType.Default:
                {
                    // Null removes the custom comparer, so neither sorter reorders the items any
                    // more.
                    _physicalDevices.CustomSort = null;
                    break;
                }
                case DeviceListSortingType.DeviceType:
                {
                    // Assigning CustomSort makes the view re-sort at once.
                    _physicalDevices.CustomSort = DeviceTypeSorter;
                    break;
                }
                case DeviceListSortingType.Alphabetical:
                {
                    _physicalDevices.CustomSort = DeviceNameSorter;
                    break;
                }
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void UpdateReference(object sender)
        {
            // Only a MenuItem carries a sort type, and its CommandParameter must hold a
            // DeviceListSortingType or the cast throws.
            if (sender is MenuItem menuItem)
            {
                // Writes the choice to the shared setting; the list re-sorts only when
                // SetSortingType next runs, for example on SortingTypeChanged.
                SystemSettingsViewer.TheSettingsViewer.DanteDeviceListSorting.Send(
                    new EnumValueEventArgs<DeviceListSortingType>((DeviceListSortingType)menuItem.CommandParameter));
            }
        }

        private void SortingTypeSelectMenuItem_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _objectDownOnMe = sender;
        }

        private void SortingTypeSelectMenuItem_OnTouchDown(object sender, TouchEventArgs e)
        {
            // When touch input is not handled here, presses are tracked only through the mouse
            // handlers.
            if (!ProcessUtil.ShouldHandleTouchEvents) return;

            _objectDownOnMe = sender;
        }

        private void SortingTypeSelectMenuItem_OnPreviewMouseUp(object sender, RoutedEventArgs e)
        {
            // Example: press on Alphabetical, drag off and release on DeviceType; sender differs,
            // so nothing is sent and the press is forgotten.
            if (_objectDownOnMe != null && _objectDownOnMe.Equals(sender))
            {
                UpdateReference(sender);
            }
            _objectDownOnMe = null;
        }

        private void SortingTypeSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            // The menu is closed on every touch release, before the ShouldHandleTouchEvents check,
            // so it closes in either input mode.
            ContextMenu contextMenu = (sender as MenuItem)?.FindVisualParent<ContextMenu>();
            if (contextMenu != null)
            {
                contextMenu.IsOpen = false;
            }
            if (!ProcessUtil.ShouldHandleTouchEvents) return;

            if (_objectDownOnMe != null && _objectDownOnMe.Equals(sender))
            {
                UpdateReference(sender);
            }
            _objectDownOnMe = null;
        }

        private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Clears the list's selection when the settings button is clicked.
            remoteDevicesListBox.SelectedItem = null;
        }
    }

    public class DeviceNameSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            // Items that are not RemoteDeviceViewModel become null and are compared as such.
            return CompareDeviceNames(x as RemoteDeviceViewModel, y as RemoteDeviceViewModel);
        }

        private int CompareDeviceNames(RemoteDeviceViewModel x, RemoteDeviceViewModel y)
        {
            // string.Compare puts a null name before any string, so null or non-device items come
            // first; the ordinal comparison is case-sensitive, so "Zeta" sorts before "alpha".
            return string.Compare(x?.DeviceDomain.Name, y?.DeviceDomain.Name, StringComparison.Ordinal);
        }
    }

    public class DeviceTypeSorter : IComparer
    {
        /// <summary>
        /// Compared exactly and case-sensitively against the classification name.
        /// </summary>
        private const string GenericDeviceName = "Generic";
        
        public int Compare(object x, object y)
        {
            return CompareDeviceTypes(x as RemoteDeviceViewModel, y as RemoteDeviceViewModel);
        }

        private int CompareDeviceTypes(RemoteDeviceViewModel x, RemoteDeviceViewModel y)
        {
            // A null device is always less than a non-null device.
            if (x == null && y == null)
            {
                return 0;
            }

            // If only one pointer is null, then the two are no longer equal, thus
            // we can return safely.
            if (x == null || y == null)
            {
                return x == null ? -1 : 1;
            }
            
            // Special case: Generic device must always be last, and devices can
            // never be equal, so we can safely return early.
            bool     xIsGeneric = x.Classification.Name.Equals(GenericDeviceName);
            bool     yIsGeneric = y.Classification.Name.Equals(GenericDeviceName);
            if (xIsGeneric || yIsGeneric)
            {
                if (xIsGeneric)
                {
                    // x is generic, thus sorts after y unless y is also generic (then by name).
                    return yIsGeneric ? CompareDeviceNames(x, y) : 1;
                }

                // Only y is generic here, so x sorts ahead of it: any non-generic x against a
                // generic y gives -1.
                return -1;
            }

            // Typically, all devices will be the same type, so we want
            // them to use their name as the basis for the order.
            int eval = string.Compare(x.Classification.Name, y.Classification.Name, StringComparison.Ordinal);
            // Example: with equal classifications, the names "IO-1" and "IO-2" fall through to the
            // name comparison, which returns a negative value.
            return eval != 0 ? eval : CompareDeviceNames(x, y);
        }

        private static int CompareDeviceNames(RemoteDeviceViewModel x, RemoteDeviceViewModel y)
        {
            // Both arguments are already known to be non-null when this runs, so no null checks
            // are made.
            return string.Compare(x.DeviceDomain.Name, y.DeviceDomain.Name, StringComparison.Ordinal);
        }
    }
    
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    public class RemoteDeviceDetailTemplateSelector : DataTemplateSelector
    {
        #region "Implementation"
        public RemoteDeviceDetailTemplateSelector()
        {
        }

        /// <summary>
        /// Either template may stay unset; a matching item then falls back to the base selector,
        /// which returns null.
        /// </summary>
        public DataTemplate StageBoxTemplate { get; set; }
        public DataTemplate SdpDeviceTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Arms are tried in order, so the Dante check runs before the SDP check, and any other
            // item goes to the base selector.
            return item switch
            {
                DanteDeviceViewModel _ when StageBoxTemplate != null => StageBoxTemplate,
                SdpDeviceViewModel _ when SdpDeviceTemplate != null => SdpDeviceTemplate,
                _ => base.SelectTemplate(item, container)
            };
        }
        #endregion "Implementation"
    }
}
