/*
 * Lists logical devices in DevicesListBox and lets the user switch between single and multiple
 * selection, select all, and delete the selection. Deleting does not remove anything itself. It
 * raises the bubbling DeleteLogicalDevice event with this list as Source, and handlers read
 * SelectedLogicalDevices or SortedSelectedLogicalDevices to find the targets. The delete button's
 * enabled state follows the selection count through SelectionChanged. Child device views also use
 * SelectedLogicalDevices to decide whether to swallow input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <summary>
	/// A list of <see cref="LogicalDeviceViewModel"/>s supporting single, multiple and select-all selection
	/// and deletion of the selected devices.
	/// </summary>
	/// <seealso cref="HeaderedContentControl" />
	public partial class LogicalDevicesListView
	{
		#region Constructor

		public LogicalDevicesListView()
		{
			InitializeComponent();
			// Runs after InitializeComponent so DeleteButton exists, and it starts disabled
			// because nothing is selected yet.
			UpdateDeleteButton();
		}

		#endregion

		#region Dependency Properties

		public static readonly DependencyProperty IoStyleProperty = DependencyProperty
			.Register("IoStyle", typeof (RoutingAssignerArgs.IoStyle), typeof (LogicalDevicesListView),
				new PropertyMetadata(RoutingAssignerArgs.IoStyle.SourcesAndDestinations));
		#endregion
		
		#region Public Properties

		public RoutingAssignerArgs.IoStyle IoStyle
		{
			get { return (RoutingAssignerArgs.IoStyle) GetValue(IoStyleProperty); }

			set { SetValue(IoStyleProperty, value); }
		}

		#endregion

		#region Public Events

		public static readonly RoutedEvent DeleteLogicalDeviceEvent = EventManager.RegisterRoutedEvent("DeleteLogicalDevice",
			RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (LogicalDevicesListView));

		public event RoutedEventHandler DeleteLogicalDevice
		{
			add { AddHandler(DeleteLogicalDeviceEvent, value); }

			remove { RemoveHandler(DeleteLogicalDeviceEvent, value); }
		}

		private void RaiseDeleteLogicalDevice()
		{
			RaiseEvent(new RoutedEventArgs(DeleteLogicalDeviceEvent) {Source = this});
		}

		#endregion

		public static readonly DependencyProperty IsDanteEnabledProperty = DependencyProperty.Register("IsDanteEnabled", typeof (bool),
			typeof (LogicalDevicesListView), new PropertyMetadata(false));

		public bool IsDanteEnabled
		{
			get { return (bool) GetValue(IsDanteEnabledProperty); }

			set { SetValue(IsDanteEnabledProperty, value); }
		}

		#region Private Methods

		private void ShiftButton_Released(object sender, RoutedEventArgs e)
		{
			if (!(sender is PriroraButton)) return;

			// The shift button toggles between Single and Multiple selection, and any other mode
			// is switched to Single.
			DevicesListBox.SelectionMode = DevicesListBox.SelectionMode == SelectionMode.Single
				? SelectionMode.Multiple
				: SelectionMode.Single;

			if (DevicesListBox.SelectionMode == SelectionMode.Single)
			{
				// Returning to Single first collapses a multi-selection to the first item and then
				// clears it, so the list ends with nothing selected.
				DevicesListBox.SelectedIndex = 0;
				
			    DevicesListBox.SelectedItem = null;
				DevicesListBox.SelectedValue = null;
			}
		}

		private void SelectAllButton_Released(object sender, RoutedEventArgs e)
		{
			if (!(sender is PriroraButton)) return;

			// ListBox.SelectAll throws in Single mode, so the mode is forced to Multiple first.
			DevicesListBox.SelectionMode = SelectionMode.Multiple;
			DevicesListBox.SelectAll();
		}

		/// <summary>
		/// Returns a <see cref="List{LogicalDeviceViewModel}" /> containing all selected <see cref="LogicalDeviceViewModel" />s.
		/// </summary>
		public List<LogicalDeviceViewModel> SelectedLogicalDevices
		{
			get { return DevicesListBox.SelectedItems.OfType<LogicalDeviceViewModel>().ToList(); }
		}

		/// <summary>
		/// Returns a <see cref="List{LogicalDeviceViewModel}" /> containing all selected <see cref="LogicalDeviceViewModel" />s
		/// sorted by their index (top to bottom) in the query results.
		/// </summary>
		public List<LogicalDeviceViewModel> SortedSelectedLogicalDevices
		{
			get
			{
				IEnumerable<LogicalDeviceViewModel> selectedDevices = DevicesListBox.SelectedItems.OfType<LogicalDeviceViewModel>();

				var queryViewModel = DataContext as LogicalDevicesQueryViewModel;
				if (queryViewModel != null)
				{
					// IndexOf returns -1 for a selected device missing from Results, so such
					// devices sort ahead of the rest. For example, with Results [A, B, C] and
					// selection [C, X, A], the order becomes X, A, C. Without a query view model,
					// the order is that of SelectedItems.
					selectedDevices = selectedDevices.OrderBy(device => queryViewModel.Results.IndexOf(device));
				}

				return selectedDevices.ToList();
			}
		}

		#endregion

		private void UpdateDeleteButton()
		{
			DeleteButton.IsEnabled = DevicesListBox.SelectedItems.Count > 0;
		}

		private void DeleteButton_HoldReleased(object sender, RoutedEventArgs e)
		{
			// The count is checked again because the hold may finish after the selection has
			// changed.
			if (DevicesListBox.SelectedItems.Count > 0)
				RaiseDeleteLogicalDevice();
		}

		private void DevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		    UpdateDeleteButton();
		}
	}
}
