/*
 * Handles a logical device's detail panel: dropping a tag on it, renaming it, setting its UMD id
 * from the on-screen keyboard, and clearing all its tags. None of these change the device
 * directly. Each raises a bubbling routed event whose args carry the device taken from the
 * DataContext and whose Source is set to the enclosing LogicalDevicesListView, so handlers above
 * it do the work. The view subscribes to the shared keyboard window while loaded and unsubscribes
 * on unload. Touch input is ignored whenever ProcessUtil.ShouldHandleTouchEvents is false.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;
using PRIRORA.WpfCustomControls.PriroraDragDrop;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	public partial class LogicalDeviceDetailView
	{
		#region Constructor

		public LogicalDeviceDetailView()
		{
			InitializeComponent();

			// The command is created here rather than in XAML, so a binding to
			// RemoveTagDropCommand sees an instance that already points at this view's handlers.
			RemoveTagDropCommand = new DropCommand(RemoveTagDropCommand_Execute, RemoveTagDropCommand_CanExecute);
		}

		#endregion

		#region Dependency Properties

		public static readonly DependencyProperty RemoveTagDropCommandProperty = DependencyProperty
			.Register("RemoveTagDropCommand", typeof (DropCommand), typeof (LogicalDeviceDetailView), new PropertyMetadata(null));

		#endregion

		#region Public Properties

		public DropCommand RemoveTagDropCommand
		{
			get { return (DropCommand) GetValue(RemoveTagDropCommandProperty); }

			set { SetValue(RemoveTagDropCommandProperty, value); }
		}

		#endregion

		#region Public Events

		public static readonly RoutedEvent RemoveTagFromLogicalDeviceEvent = EventManager.RegisterRoutedEvent("RemoveTagFromLogicalDevice",
			RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (LogicalDeviceDetailView));

		public event RoutedEventHandler RemoveTagFromLogicalDevice
		{
			add { AddHandler(RemoveTagFromLogicalDeviceEvent, value); }

			remove { RemoveHandler(RemoveTagFromLogicalDeviceEvent, value); }
		}

		private void RaiseRemoveTagFromLogicalDevice(TagViewModel tagVm, LogicalDeviceViewModel deviceVm)
		{
			// Source is replaced by the parent list view, so handlers see the list rather than
			// this detail view. If there is no such parent, FindVisualParent's result is used as
			// it stands.
			RaiseEvent(new RemoveTagRoutedEventArgs(RemoveTagFromLogicalDeviceEvent, tagVm, deviceVm)
			{Source = this.FindVisualParent<LogicalDevicesListView>()});
		}


		public static readonly RoutedEvent RemoveAllTagsFromLogicalDeviceEvent = EventManager.RegisterRoutedEvent("RemoveAllTagsFromLogicalDevice",
			RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (LogicalDeviceDetailView));

		public event RoutedEventHandler RemoveAllTagsFromLogicalDevice
		{
			add { AddHandler(RemoveAllTagsFromLogicalDeviceEvent, value); }

			remove { RemoveHandler(RemoveAllTagsFromLogicalDeviceEvent, value); }
		}

		private void RaiseRemoveAllTagsFromLogicalDevice(LogicalDeviceViewModel deviceVm)
		{
			RaiseEvent(new RemoveAllTagsRoutedEventArgs(RemoveAllTagsFromLogicalDeviceEvent, deviceVm)
			{Source = this.FindVisualParent<LogicalDevicesListView>()});
		}

		public static readonly RoutedEvent RenameLogicalDeviceEvent = EventManager.RegisterRoutedEvent("RenameLogicalDevice",
			RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (LogicalDeviceDetailView));

		public event RoutedEventHandler RenameLogicalDevice
		{
			add { AddHandler(RenameLogicalDeviceEvent, value); }

			remove { RemoveHandler(RenameLogicalDeviceEvent, value); }
		}

		private void RaiseRenameLogicalDevice(string name, LogicalDeviceViewModel deviceVm)
		{
			RaiseEvent(new RenameLogicalDeviceRoutedEventArgs(RenameLogicalDeviceEvent, name, deviceVm)
			{Source = this.FindVisualParent<LogicalDevicesListView>()});
		}


		public static readonly RoutedEvent SetUmdIdLogicalDeviceEvent = EventManager.RegisterRoutedEvent("SetUmdIdLogicalDevice",
			RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (LogicalDeviceDetailView));

		public event RoutedEventHandler SetUmdIdLogicalDevice
		{
			add { AddHandler(SetUmdIdLogicalDeviceEvent, value); }

			remove { RemoveHandler(SetUmdIdLogicalDeviceEvent, value); }
		}

		private void RaiseSetUmdIdLogicalDevice(string tslUmdId, LogicalDeviceViewModel deviceVm)
		{
			RaiseEvent(new SetUmdIdLogicalDeviceRoutedEventArgs(SetUmdIdLogicalDeviceEvent, tslUmdId, deviceVm)
			{Source = this.FindVisualParent<LogicalDevicesListView>()});
		}

		#endregion

		#region Public Properties 2

		public static readonly DependencyProperty IsDanteEnabledProperty = DependencyProperty.Register("IsDanteEnabled", typeof (bool),
			typeof (LogicalDeviceDetailView), new PropertyMetadata(false));

		public bool IsDanteEnabled
		{
			get { return (bool) GetValue(IsDanteEnabledProperty); }

			set { SetValue(IsDanteEnabledProperty, value); }
		}

		#endregion

		#region Private Properties

		private LogicalDeviceViewModel LogicalDeviceViewModel
		{
			get
			{
				// Resolves the device from DataContext on every read. It returns null both when no
				// context is set and when the context has another type. Only the second case
				// writes an error trace, so a mis-bound view shows up in the log.
				object dataContext = DataContext;

				if (dataContext == null)
					return null;

				var logicalDeviceVm = dataContext as LogicalDeviceViewModel;
				if (logicalDeviceVm == null)
				{
					Type expectedType = typeof (LogicalDeviceViewModel);
					Type actualType = dataContext.GetType();

					global::SetupMenu.Controls.Broadcast.Tracing.Source.TraceEvent(TraceEventType.Error, 0,
						"LogicalDeviceDetailView: DataContext is {0} but expected {1}.", actualType, expectedType);

					return null;
				}

				return logicalDeviceVm;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Does nothing unless both a device is bound and the dropped payload is a TagViewModel.
		/// Whether the tag really belongs to this device is not checked here and is left to the
		/// event handler.
		/// </summary>
		private void RemoveTagDropCommand_Execute(object sender, DropCommandArgs e)
		{
			LogicalDeviceViewModel deviceVm = LogicalDeviceViewModel;
			if (deviceVm == null)
				return;

			var tagVm = e.SourceDropCommandParameter as TagViewModel;
			if (tagVm == null)
				return;

			RaiseRemoveTagFromLogicalDevice(tagVm, deviceVm);
		}

		private bool RemoveTagDropCommand_CanExecute(object sender, DropCommandArgs e)
		{
			return true;
		}

		private void OnKeyboardClosed(object sender, EventArgs e)
		{
			// Other views also receive KeyboardClosed from the shared keyboard, so the handler
			// first requires BoolValueEventArgs and BoolValue true. Only then does it raise any
			// event.
			var boolValueArgs = e as BoolValueEventArgs;
			if (boolValueArgs == null)
				return;

			if (boolValueArgs.BoolValue)
			{
				LogicalDeviceViewModel deviceVm = LogicalDeviceViewModel;
				var keyboardWindow = sender as KeyboardWindow;

				if (deviceVm != null && keyboardWindow != null)
				{
					// The two checks are independent, so only the text box the keyboard was
					// editing produces its event. The text is sent raw, and any validation of the
					// name or UMD id is left to the handler.
					if (keyboardWindow.IsActiveTarget(NameTextBox))
						RaiseRenameLogicalDevice(NameTextBox.Text, deviceVm);

					if (keyboardWindow.IsActiveTarget(ReTextBox))
						RaiseSetUmdIdLogicalDevice(ReTextBox.Text, deviceVm);
				}

				// SetBinding replaces any local Text value the keyboard left behind, so both boxes
				// show the view model's values again. This runs even when no device or keyboard
				// was resolved, as long as BoolValue was true.
				NameTextBox.SetBinding(TextBox.TextProperty, "Domain.Name");
				ReTextBox.SetBinding(TextBox.TextProperty, "TslUmdId.InputText");
			}
		}

		private void LogicalDeviceDetailView_OnLoaded(object sender, RoutedEventArgs e)
		{
			// KeyboardWindow.Instance outlives this view. Pairing this subscription with the
			// removal in Unloaded keeps the singleton from holding and notifying views that are no
			// longer shown.
			KeyboardWindow.Instance.KeyboardClosed += OnKeyboardClosed;
		}

		private void LogicalDeviceDetailView_OnUnloaded(object sender, RoutedEventArgs e)
		{
			KeyboardWindow.Instance.KeyboardClosed -= OnKeyboardClosed;
		}

		/// <summary>
		/// The confirmation is a hold-and-release on the button. The event carries only the device,
		/// and the handler decides which tags to remove.
		/// </summary>
		private void ClearTagsButton_OnHoldReleased(object sender, RoutedEventArgs e)
		{
			LogicalDeviceViewModel deviceVm = LogicalDeviceViewModel;

			if (deviceVm != null)
			{
				RaiseRemoveAllTagsFromLogicalDevice(deviceVm);
			}
		}

		private void ClearTagsButton_OnInputUp(object sender, InputEventArgs e)
		{
			var touchArgs = e as TouchEventArgs;
			// Marking the input handled stops it bubbling further, for example into the list
			// item's selection logic. Touch events are left unhandled when touch handling is
			// switched off.
			if (touchArgs != null && !ProcessUtil.ShouldHandleTouchEvents)
				return;

			e.Handled = true;
		}

		private void InputCapture_InputUp(object sender, InputEventArgs e)
		{
            var touchArgs = e as TouchEventArgs;
            if (touchArgs != null && !ProcessUtil.ShouldHandleTouchEvents)
                return;

            // The input is swallowed only when this device is already among the list's selected
            // devices. Otherwise it keeps bubbling so the list can react to it.
            var devicesListView = this.FindVisualParent<LogicalDevicesListView>();
            if (devicesListView != null && devicesListView.SelectedLogicalDevices.Contains(LogicalDeviceViewModel))
                e.Handled = true;
        }

        #endregion
    }
}
