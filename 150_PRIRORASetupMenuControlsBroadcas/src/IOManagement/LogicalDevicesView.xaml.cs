/*
 * Code-behind for a WPF view that turns routed events from a list of logical devices into changes
 * on those devices: deleting them, adding or removing tags, renaming them and setting their UMD
 * id. Each handler marks its event handled and reads the list view's current selection. It applies
 * the change to every selected device when the event's device is part of a multi-selection, and
 * otherwise only to the event's device. Deletion goes through a deleter reached via the
 * DataContext view model, and selection changes retarget the tag cloud.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using PRIRORA.SetupMenu.ViewModels.Broadcast.IOManagement;
    using PRIRORA.IONet.ViewModels.Logicals;
    using PRIRORA.IONet.ViewModels.Tagging;
    using PRIRORA.IONet.Views.Tagging;
    using PRIRORA.UtilsLib;

    public partial class LogicalDevicesView
    {
        #region Private Properties

        /// <summary>
        /// Yields null when DataContext is unset, and traces an error and yields null when it holds
        /// another type, so callers must handle null instead of catching a cast exception.
        /// </summary>
        LogicalDevicesViewModel LogicalDevicesViewModel
        {
            get
            {
                var dataContext = DataContext;
                if (dataContext == null)
                {
                    return null;
                }

                var viewModel = dataContext as LogicalDevicesViewModel;
                if (viewModel == null)
                {
                    global::SetupMenu.Controls.Broadcast.Tracing.Source.TraceEvent(TraceEventType.Error, 0,
                        "LogicalDevicesView: DataContext is {0} but expected {1}.",
                        dataContext.GetType(), typeof(LogicalDevicesViewModel));
                    return null;
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Null whenever the view model is unavailable, which makes deletion a silent no-op.
        /// </summary>
        LogicalDevicesDeleterViewModel LogicalDevicesDeleter
        {
            get
            {
                LogicalDevicesViewModel viewModel = this.LogicalDevicesViewModel;
                if (viewModel == null)
                {
                    return null;
                }
                return viewModel.Deleter;
            }
        }

        #endregion // Private Properties

        #region Constructor

        public LogicalDevicesView()
        {
            InitializeComponent();
        }

        #endregion // Constructor

        #region Event Handlers

        void LogicalDevicesListView_DeleteLogicalDevice(
            object sender,
            RoutedEventArgs e)
        {
            LogicalDevicesListView listView = e.Source as LogicalDevicesListView;
            PriroraAssert.Assert(listView != null);

            // The event is marked handled before the selection is checked, so it stops bubbling
            // even when nothing gets deleted.
            e.Handled = true;

            var devices = listView.SelectedLogicalDevices;
            if (!devices.Any())
            {
                return;
            }

            LogicalDevicesDeleterViewModel deleter = this.LogicalDevicesDeleter;
            if (deleter != null)
            {
                // Each selected device is passed to the deleter one at a time.
                devices.ForEach(deleter.DeleteLogicalDevice);
            }
        }

        void LogicalDeviceView_AddTagToLogicalDevice(
            object sender,
            RoutedEventArgs e)
        {
            var t = e as AddTagRoutedEventArgs;
            PriroraAssert.Assert(t != null);
            PriroraAssert.Assert(t.Device != null);
            PriroraAssert.Assert(t.Tag != null);

            var listView = t.OriginalSource as LogicalDevicesListView;
            PriroraAssert.Assert(listView != null);

            e.Handled = true;

            var devices = listView.SelectedLogicalDevices;
            // The batch path needs both conditions: the event's device is selected and at least
            // two devices are selected. For example, tagging an unselected device while three
            // others are selected tags only that device. The async calls are started but not
            // awaited.
            if (devices.Any(device => device == t.Device) && devices.Count > 1)
            {
                devices.ForEach(device => device.Domain.AddCustomTagAsync(t.Tag));
                return;
            }
            t.Device.Domain.AddCustomTagAsync(t.Tag);
        }

        void LogicalDeviceDetailView_RemoveTagFromLogicalDevice(
            object sender,
            RoutedEventArgs e)
        {
            var t = e as RemoveTagRoutedEventArgs;
            PriroraAssert.Assert(t != null);
            PriroraAssert.Assert(t.Device != null);
            PriroraAssert.Assert(t.Tag != null);

            var listView = t.OriginalSource as LogicalDevicesListView;
            PriroraAssert.Assert(listView != null);

            e.Handled = true;

            var devices = listView.SelectedLogicalDevices;
            if (devices.Any(device => device == t.Device) && devices.Count > 1)
            {
                devices.ForEach(device => device.Domain.RemoveCustomTagAsync(t.Tag));
                return;
            }
            t.Device.Domain.RemoveCustomTagAsync(t.Tag);
        }

        void LogicalDeviceDetailView_RemoveAllTagsFromLogicalDevice(
            object sender,
            RoutedEventArgs e)
        {
            var t = e as RemoveAllTagsRoutedEventArgs;
            PriroraAssert.Assert(t != null);
            PriroraAssert.Assert(t.Device != null);
            
            var listView = t.OriginalSource as LogicalDevicesListView;
            PriroraAssert.Assert(listView != null);

            e.Handled = true;

            // Devices without tags are filtered out before the count check. With three selected
            // devices where only the event's device has tags, the count is 1, so the single-device
            // path runs.
            var devices = listView.SelectedLogicalDevices.Where(d => d.Domain.Tags.Count > 0).ToList();
            if (devices.Any(device => device == t.Device) && devices.Count > 1)
            {
                devices.ForEach(device => device.Domain.RemoveAllCustomTagsAsync());
                return;
            }
            t.Device.Domain.RemoveAllCustomTagsAsync();
        }

        void LogicalDeviceDetailView_RenameLogicalDevice(
            object sender,
            RoutedEventArgs e)
        {
            var t = e as RenameLogicalDeviceRoutedEventArgs;
            PriroraAssert.Assert(t != null);
            PriroraAssert.Assert(t.Device != null);
            PriroraAssert.Assert(t.Name != null);

            var listView = t.OriginalSource as LogicalDevicesListView;
            PriroraAssert.Assert(listView != null);

            e.Handled = true;

            // The sorted selection fixes which device receives which number suffix.
            var devices = listView.SortedSelectedLogicalDevices;
            if (devices.Any(device => device == t.Device) && devices.Count > 1)
            {
                // Renaming to "Cam" with three selected devices gives "Cam 1", "Cam 2" and "Cam 3"
                // in sorted order, and the event's own device is suffixed too.
                int appNum = 1;
                devices.ForEach(device => device.Domain.Name =
                    t.Name + " " + appNum++);
                return;
            }
            t.Device.Domain.Name = t.Name;
        }

        void LogicalDeviceDetailView_SetUmdIdLogicalDevice(
            object sender,
            RoutedEventArgs e)
        {
            var t = e as SetUmdIdLogicalDeviceRoutedEventArgs;
            PriroraAssert.Assert(t != null);
            PriroraAssert.Assert(t.Device != null);

            var listView = t.OriginalSource as LogicalDevicesListView;
            PriroraAssert.Assert(listView != null);

            e.Handled = true;

            var devices = listView.SortedSelectedLogicalDevices;
            if (devices.Any(device => device == t.Device) && devices.Count > 1)
            {
                // The parsed id goes to the first device and rises by one per device. For example,
                // "10" on three devices gives 10, 11 and 12. Counting stops at 65535, so any
                // devices past that point all get 65535.
                if (ushort.TryParse(t.TslUmdIdStr, out ushort id))
                {
                    foreach (var device in devices)
                    {
                        device.TslUmdId.InputText = id.ToString();
                        if (id < ushort.MaxValue) id++;
                    }
                }
                else if (string.IsNullOrWhiteSpace(t.TslUmdIdStr))
                {
                    // Blank or whitespace-only text clears every selected device; any other
                    // unparsable text leaves them unchanged.
                    devices.ForEach(device => device.TslUmdId.InputText = string.Empty);
                }
                return;
            }
            // A single device keeps the text exactly as typed, provided it parses as a ushort.
            // Only a truly empty string clears the id, while whitespace-only text changes nothing
            // here, unlike the batch path.
            if (SaveConfig(t.TslUmdIdStr))
            {
                t.Device.TslUmdId.InputText = t.TslUmdIdStr;
            }
            else if (string.Empty.Equals(t.TslUmdIdStr))
            {
                t.Device.TslUmdId.InputText = string.Empty;
            }
        }

        /// <summary>
        /// Returns true when the text parses as a value from 0 to 65535; the parsed value itself is
        /// discarded.
        /// </summary>
        bool SaveConfig(string captionSet)
        {
            return ushort.TryParse(captionSet, out _);
        }

        void LogicalsListBox_SelectionChanged(
            object sender,
            System.Windows.Controls.SelectionChangedEventArgs e)
        {
            TagCloudViewModel cloud = this.tagsListView.TagCloud;
            if (cloud == null)
            {
                return;
            }

            // Falls back to clearing the cloud's target with the removed items only when the newly
            // added items cannot become its target.
            if (!cloud.TrySetTarget(e.AddedItems))
            {
                cloud.TryClearTarget(e.RemovedItems);
            }
        }

        #endregion // Event Handlers
    }
}
