/*
 * Filters, sorts and tracks the selection of a WPF device list, enabling the delete and
 * clear-selection buttons to match. Two collection-view filters admit remote or local devices by
 * whether their inputs or outputs, chosen by IoStyle, have routable domains. A system setting
 * picks the sort comparer, and changes to it are followed while the control is loaded. Each
 * selection change replaces the tracked device array and moves IsOnlineChanged handlers from the
 * old devices to the new ones, so the delete button follows online state. OnLoaded must capture
 * the collection view before UpdateSorting can run, and OnUnloaded detaches every handler it and
 * the selection added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIRORA.IONet.ViewModels.Locals;
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

#nullable enable

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
    public partial class PhysicalDevicesListView
    {
        /// <summary>
        /// Captured in OnLoaded from the "DevicesSource" resource; stays null until then, which
        /// UpdateSorting asserts against.
        /// </summary>
        private ListCollectionView? deviceListView;
        /// <summary>
        /// Snapshot of the currently selected remote devices, each holding an IsOnlineChanged
        /// subscription; null before any selection and after unload.
        /// </summary>
        private RemoteDeviceViewModel[]? list;

        /// <summary>
        /// Used for the Alphabetical setting, while the Default setting removes the custom comparer
        /// instead.
        /// </summary>
        private readonly IComparer _defaultSort = new DeviceNameSorter();
        private readonly IComparer _typeSort = new DeviceTypeSorter();

        public PhysicalDevicesListView()
        {
            InitializeComponent();
            // These run after InitializeComponent because the buttons exist only from then; with
            // no selection yet both buttons start disabled.
            UpdateDeleteButtonEnabled();
            UpdateClearSelectionsButtonEnabled();
        }

        /// <summary>
        /// Read by both filter handlers; the default Input makes them test inputs, and any other
        /// value makes them test outputs.
        /// </summary>
        public static readonly DependencyProperty IoStyleProperty = DependencyProperty.Register(
                "IoStyle", typeof (RoutingAssignerArgs.IoStyle), typeof (PhysicalDevicesListView),
                new PropertyMetadata(RoutingAssignerArgs.IoStyle.Input));

        public static readonly DependencyProperty IsDanteEnabledProperty = DependencyProperty.Register(
                "IsDanteEnabled", typeof (bool), typeof (PhysicalDevicesListView),
                new PropertyMetadata(false));

        public RoutingAssignerArgs.IoStyle IoStyle
        {
            get { return (RoutingAssignerArgs.IoStyle)GetValue(IoStyleProperty); }
            set { SetValue(IoStyleProperty, value); }
        }

        public bool IsDanteEnabled
        {
            get { return (bool)GetValue(IsDanteEnabledProperty); }
            set { SetValue(IsDanteEnabledProperty, value); }
        }

        private RemoteDevicesViewModel? ViewModel
        {
            // Null whenever the DataContext is not a RemoteDevicesViewModel, which makes delete do
            // nothing.
            get { return DataContext as RemoteDevicesViewModel; }
        }

        private bool AnyChildListBoxHasSelection
        {
            // Walks every ListBox among the visual children, so a selection in any of them enables
            // clear-selection.
            get { return this.GetVisualChildren<ListBox>().Any(listBox => listBox.SelectedItem != null); }
        }

        public void ClearSelections()
        {
            foreach (ListBox child in this.GetVisualChildren<ListBox>())
            {
                // An index of -1 leaves each list box with no selected item.
                child.SelectedIndex = -1;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var cvs = (CollectionViewSource) Resources["DevicesSource"];
            deviceListView = (ListCollectionView) cvs.View;
            // Paired with the removal in OnUnloaded so that repeated load and unload cycles do not
            // add up handlers.
            SystemSettingsViewer.TheSettingsViewer.DanteDeviceListSorting.ValueChanged += DanteDeviceListSorting_OnValueChanged;
            UpdateSorting();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            SystemSettingsViewer.TheSettingsViewer.DanteDeviceListSorting.ValueChanged -= DanteDeviceListSorting_OnValueChanged;
            // Handlers are detached before the array is dropped, so devices stop calling back into
            // the unloaded control.
            if (list != null)
            {
                foreach (RemoteDeviceViewModel? value in list!.Where(value => value != null))
                {
                    value!.DeviceDomain!.IsOnlineChanged -= SelectedDevice_IsOnlineChanged;
                }
            }

            list = null;
        }

        private void UpdateDeleteButtonEnabled()
        {
            // Enabled only if at least one selected device is offline: of two selected devices
            // with one offline it is enabled, and with no selection it is false.
            deleteDeviceButton.IsEnabled = list?.Any(device => !device.DeviceDomain!.IsOnline) ?? false;
        }
        
        private void UpdateClearSelectionsButtonEnabled()
        {
            clearSelectionsButton.IsEnabled = AnyChildListBoxHasSelection;
        }

        private void SetSelectedDevices(IEnumerable<RemoteDeviceViewModel>? devices)
        {
            // Unsubscribing the old selection before subscribing the new one leaves a device
            // present in both with exactly one handler.
            if (list != null)
            {
                foreach (RemoteDeviceViewModel? value in list.Where(value => value != null))
                {
                    value!.DeviceDomain!.IsOnlineChanged -= SelectedDevice_IsOnlineChanged;
                }
            }

            // ToArray freezes the lazy OfType query, so later changes to SelectedItems do not
            // alter the tracked list.
            list = devices!.ToArray();

            if (list != null)
            {
                foreach (RemoteDeviceViewModel? value in list.Where(value => value != null))
                {
                    value!.DeviceDomain!.IsOnlineChanged += SelectedDevice_IsOnlineChanged;
                }
            }

            UpdateDeleteButtonEnabled();
        }
        
        private void SelectedDevice_IsOnlineChanged(object? sender, EventArgs eventArgs)
        {
            UpdateDeleteButtonEnabled();
        }

        private void ClearSelectionsButton_Click(object sender, RoutedEventArgs e)
        {
            ClearSelections();
        }

        private void SelectOfflineButton_Click(object sender, RoutedEventArgs e)
        {
            SelectOfflineDevices();
        }

        private void SelectOfflineDevices()
        {
            // Multiple mode lets Add keep earlier items selected; removing each online item and
            // adding each offline one leaves exactly the offline devices selected.
            physicalDevicesList.SelectionMode = SelectionMode.Multiple;

            foreach (RemoteDeviceViewModel? item in physicalDevicesList.Items.OfType<RemoteDeviceViewModel>())
            {
                if (item!.DeviceDomain!.IsOnline)
                {
                    physicalDevicesList.SelectedItems.Remove(item);
                }
                else
                {
                    physicalDevicesList.SelectedItems.Add(item);
                }
            }
        }

        private void ShiftButton_Released(object sender, RoutedEventArgs e)
        {
            if (sender is PriroraButton)
            {
                // Each release toggles between single and multiple selection.
                physicalDevicesList.SelectionMode = physicalDevicesList.SelectionMode == SelectionMode.Single
                        ? SelectionMode.Multiple
                        : SelectionMode.Single;

                if (physicalDevicesList.SelectionMode == SelectionMode.Single)
                {
                    // When returning to single mode, the selection is reset through its index,
                    // item and value.
                    physicalDevicesList.SelectedIndex = 0;
                    physicalDevicesList.SelectedItem = null;
                    physicalDevicesList.SelectedValue = null;
                }
            }
        }

        private void DeleteDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            RemoteDevicesViewModel? viewModel = ViewModel;
            if (viewModel != null && list != null)
            {
                // The whole tracked selection is passed, including any online devices in it.
                viewModel.DeleteOfflineDevicesAsync(list);
            }
        }

        private void PhysicalDevicesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null only when the list field is not yet set; otherwise the selected remote devices
            // become the tracked selection.
            IEnumerable<RemoteDeviceViewModel>? samples = physicalDevicesList?.SelectedItems.OfType<RemoteDeviceViewModel>();
            if (samples == null)
            {
                return;
            }

            SetSelectedDevices(samples);
            UpdateClearSelectionsButtonEnabled();
        }

        private void DevicesSource_OnFilter(object sender, FilterEventArgs e)
        {
            RemoteDeviceViewModel? item = e.Item as RemoteDeviceViewModel;
            // Items that are not remote devices or lack a DeviceDomain return without setting
            // Accepted, leaving its default.
            if (item?.DeviceDomain == null)
            {
                return;
            }

            e.Accepted = IoStyle == RoutingAssignerArgs.IoStyle.Input
                    ? item.Inputs!.Any(io => io.RoutableDomains!.Any())
                    : item.Outputs!.Any(io => io.RoutableDomains!.Any());
        }

        private void LocalDevicesSource_OnFilter(object sender, FilterEventArgs e)
        {
            LocalDeviceViewModel? item = e.Item as LocalDeviceViewModel;
            if (item?.DeviceDomain == null)
            {
                return;
            }

            // A local device passes only if some input or output on the chosen side has a domain
            // with an operator layer and no disconnected layer, and the device's own domain meets
            // the same two conditions.
            e.Accepted = (IoStyle == RoutingAssignerArgs.IoStyle.Input
                                 ? item.Inputs!.Any(io => io.RoutableDomains!.Any(domain => domain.HasOperatorLayer && !domain.HasDisconnectedLayer))
                                 : item.Outputs!.Any(io => io.RoutableDomains!.Any(domain => domain.HasOperatorLayer && !domain.HasDisconnectedLayer)))
                         && item.DeviceDomain.HasOperatorLayer
                         && !item.DeviceDomain.HasDisconnectedLayer;
        }

        /// <summary>
        /// Dispatcher.Invoke runs UpdateSorting on the control's own thread, which owns the
        /// collection view, and blocks the caller until it finishes.
        /// </summary>
        private void DanteDeviceListSorting_OnValueChanged(object? sender, EventArgs e) => Dispatcher.Invoke(UpdateSorting);

        private void UpdateSorting()
        {
            PriroraAssert.Assert(deviceListView != null);
            // Setting values outside the three cases leave the current comparer in place.
            switch (SystemSettingsViewer.TheSettingsViewer.DanteDeviceListSorting.GetValue())
            {
                case DeviceListSortingType.Default:
                    deviceListView!.CustomSort = null;
                    break;
                case DeviceListSortingType.DeviceType:
                    deviceListView!.CustomSort = _typeSort;
                    break;
                case DeviceListSortingType.Alphabetical:
                    deviceListView!.CustomSort = _defaultSort;
                    break;
            }
        }
    }
}
