/*
 * Displays one logical device in the list and accepts tags dragged onto it. A drop is allowed only
 * when the payload is a TagViewModel, a LogicalDeviceViewModel is bound, and the device's
 * Domain.Tags does not already contain that tag. An accepted drop raises the bubbling
 * AddTagToLogicalDevice event with the parent LogicalDevicesListView as Source, so the list's
 * owner performs the actual add. An expand button toggles the item's expanded state.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;
using PRIRORA.WpfCustomControls.PriroraDragDrop;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	public partial class LogicalDeviceView
	{
		#region Constructor

		public LogicalDeviceView()
		{
			InitializeComponent();

			// Creating the command in the constructor gives each item its own command bound to its
			// own DataContext.
			TagDropCommand = new DropCommand(TagDropCommand_Execute, TagDropCommand_CanExecute);
		}

		#endregion

		#region Dependency Properties

		public static readonly DependencyProperty TagDropCommandProperty = DependencyProperty
			.Register("TagDropCommand", typeof (DropCommand), typeof (LogicalDeviceView), new PropertyMetadata(null));
		#endregion

		#region Public Properties

		public DropCommand TagDropCommand
		{
			get { return (DropCommand) GetValue(TagDropCommandProperty); }

			set { SetValue(TagDropCommandProperty, value); }
		}

		#endregion

		#region Public Events

		public static readonly RoutedEvent AddTagToLogicalDeviceEvent = EventManager.RegisterRoutedEvent("AddTagToLogicalDevice",
			RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (LogicalDeviceView));

		public event RoutedEventHandler AddTagToLogicalDevice
		{
			add { AddHandler(AddTagToLogicalDeviceEvent, value); }

			remove { RemoveHandler(AddTagToLogicalDeviceEvent, value); }
		}

		private void RaiseAddTagToLogicalDevice(TagViewModel tagVm, LogicalDeviceViewModel deviceVm)
		{
			// As in the detail view, the parent list is given as Source, so handlers can treat
			// adds and removes from either view in the same way.
			RaiseEvent(new AddTagRoutedEventArgs(AddTagToLogicalDeviceEvent, tagVm, deviceVm)
			{Source = this.FindVisualParent<LogicalDevicesListView>()});
		}
		
		#endregion

		public static readonly DependencyProperty IsDanteEnabledProperty = DependencyProperty.Register("IsDanteEnabled", typeof (bool),
			typeof (LogicalDeviceView), new PropertyMetadata(false));

		public bool IsDanteEnabled
		{
			get { return (bool) GetValue(IsDanteEnabledProperty); }

			set { SetValue(IsDanteEnabledProperty, value); }
		}

		#region Private Properties

		private LogicalDeviceViewModel LogicalDeviceViewModel
		{
			get
			{
				// Returns null without a trace when no context is set, and returns null with an
				// error trace when the context has another type. Callers must treat null as "do
				// not act".
				object dataContext = DataContext;

				if (dataContext == null)
					return null;

				var logicalDeviceVm = dataContext as LogicalDeviceViewModel;
				if (logicalDeviceVm == null)
				{
					Type expectedType = typeof (LogicalDeviceViewModel);
					Type actualType = dataContext.GetType();

					global::SetupMenu.Controls.Broadcast.Tracing.Source.TraceEvent(TraceEventType.Error, 0,
						"LogicalDeviceView: DataContext is {0} but expected {1}.", actualType, expectedType);

					return null;
				}

				return logicalDeviceVm;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Determines whether the drop command can execute: the dropped tag must not already be on the device.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DropCommandArgs"/> instance containing the event data.</param>
		/// <returns>
		///   <c>true</c> if the drop command can execute; otherwise, <c>false</c>.
		/// </returns>
		private bool TagDropCommand_CanExecute(object sender, DropCommandArgs e)
		{
			// A payload of another type returns false before the device is even looked up.
			// Membership is tested with Contains on the tag collection, so it follows that
			// collection's notion of equality.
			var tagVm = e.SourceDropCommandParameter as TagViewModel;
			if (tagVm == null)
				return false;

			LogicalDeviceViewModel deviceVm = LogicalDeviceViewModel;
			if (deviceVm == null)
				return false;

            return !deviceVm.Domain.Tags.Contains(tagVm);
		}

		/// <summary>
		/// Executes the drop command.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DropCommandArgs"/> instance containing the event data.</param>
		private void TagDropCommand_Execute(object sender, DropCommandArgs e)
		{
			// The Domain.Tags membership test from CanExecute is not repeated here, and only the
			// type and device checks are done again.
			var tagVm = e.SourceDropCommandParameter as TagViewModel;
			if (tagVm == null)
				return;

			LogicalDeviceViewModel deviceVm = LogicalDeviceViewModel;
			if (deviceVm != null)
			{
                RaiseAddTagToLogicalDevice(tagVm, deviceVm);
			}
            
        }

        #endregion

        private void ExpandButton_OnInputUp(object sender, InputEventArgs e)
		{
			var touchArgs = e as TouchEventArgs;
			if (touchArgs != null && !ProcessUtil.ShouldHandleTouchEvents)
				return;
            
            // The toggle happens before the selection check, so the item expands or collapses
            // whether or not it is selected.
            ExpandButton.Checked = !ExpandButton.Checked;

            var devicesListView = this.FindVisualParent<LogicalDevicesListView>();
            // Handling the input only for a selected device keeps the tap from changing the
            // existing selection. An unselected device lets the tap bubble on, so the list can
            // select it.
            if (devicesListView != null && devicesListView.SelectedLogicalDevices.Contains(LogicalDeviceViewModel))
                e.Handled = true;
        }
	}
}
