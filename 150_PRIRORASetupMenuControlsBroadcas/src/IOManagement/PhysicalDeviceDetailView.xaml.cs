using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIRORA.IONet;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.IOManagement;
using PRIRORA.WpfCustomControls;
using PRIRORA.WpfCustomControls.PriroraDragDrop;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <summary>
	/// Displays the details of a physical IO device.
	/// </summary>
	public partial class PhysicalDeviceDetailView
	{
		#region Dependency properties

		/// <summary>
		/// Mirrors the shared editing manager's mode so bindings in this view can react to it; it
		/// is seeded in the constructor and on each load, and kept current by the manager's change
		/// event while the view is loaded.
		/// </summary>
		public static readonly DependencyProperty IsLogicalsEditingModeEnabledProperty =
			DependencyProperty.Register("IsLogicalsEditingModeEnabled", typeof(bool), typeof(PhysicalDeviceDetailView),
				new PropertyMetadata(false));

		/// <summary>
		/// Holds the signal type currently being edited, as reported by the shared editing manager;
		/// it is read again on each load, since changes made while the view is unloaded are not
		/// reported to it.
		/// </summary>
		public static readonly DependencyProperty CurrentlyEditingSignalsProperty =
			DependencyProperty.Register("CurrentlyEditingSignals", typeof(Signals), typeof(PhysicalDeviceDetailView),
				new PropertyMetadata(default(Signals)));

		/// <summary>
		/// Command bound to the drop targets so that a physical domain dragged onto a logical
		/// device part goes through the editing manager.
		/// </summary>
		public static readonly DependencyProperty LogicalExchangeDropCommandProperty =
			DependencyProperty.Register("LogicalExchangeDropCommand", typeof(DropCommand), typeof(PhysicalDeviceDetailView),
				new PropertyMetadata(null));

		#endregion

		public PhysicalDeviceDetailView()
		{
			InitializeComponent();

			// Handlers on the singleton are attached while the view is loaded and detached when it
			// unloads, so the manager does not keep closed views alive.
			Loaded += PhysicalDeviceDetailView_Loaded;
			Unloaded += PhysicalDeviceDetailView_Unloaded;

			LogicalExchangeDropCommand = new DropCommand(ExecuteLogicalExchangeDrop, CanExecuteLogicalExchangeDrop);
			// The mode is seeded here and read again on each load, because the change event only
			// reports later transitions.
			IsLogicalsEditingModeEnabled = LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabled;
		}

		private void PhysicalDeviceDetailView_Loaded(object sender, RoutedEventArgs e)
		{
			var manager = LogicalDevicesEditingStatusManager.Instance;
			manager.IsEditingModeEnabledChanged -= LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged;
			manager.IsEditingModeEnabledChanged += LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged;
			manager.CurrentlyEditingSignalsChanged -= LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged;
			manager.CurrentlyEditingSignalsChanged += LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged;
			IsLogicalsEditingModeEnabled = manager.IsEditingModeEnabled;
			CurrentlyEditingSignals = manager.CurrentlyEditingSignals;
		}

		private void PhysicalDeviceDetailView_Unloaded(object sender, RoutedEventArgs e)
		{
			var manager = LogicalDevicesEditingStatusManager.Instance;
			manager.IsEditingModeEnabledChanged -= LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged;
			manager.CurrentlyEditingSignalsChanged -= LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged;
		}

		public bool IsLogicalsEditingModeEnabled
		{
			get { return (bool)GetValue(IsLogicalsEditingModeEnabledProperty); }
			set { SetValue(IsLogicalsEditingModeEnabledProperty, value); }
		}

		public Signals CurrentlyEditingSignals
		{
			get { return (Signals)GetValue(CurrentlyEditingSignalsProperty); }
			set { SetValue(CurrentlyEditingSignalsProperty, value); }
		}

		public DropCommand LogicalExchangeDropCommand
		{
			get { return (DropCommand)GetValue(LogicalExchangeDropCommandProperty); }
			set { SetValue(LogicalExchangeDropCommandProperty, value); }
		}

		private void LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged(object sender, BoolValueEventArgs e)
		{
			// A null event argument is ignored, so the previous mode is kept.
			if (e != null)
			{
				IsLogicalsEditingModeEnabled = e.BoolValue;
			}
		}

		private void LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged(object sender, EnumValueEventArgs<Signals> e)
		{
			if (e != null)
			{
				CurrentlyEditingSignals = e.EnumValue;
			}
		}

		/// <summary>
		/// A drop is allowed only while editing is on, the source is a domain, the target is a
		/// logical device part, and the target accepts that domain. Any other pairing returns
		/// false, so a wrong drag is refused rather than failing.
		/// </summary>
		private static bool CanExecuteLogicalExchangeDrop(object sender, DropCommandArgs e)
		{
			if (LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabled)
			{
				var sourcePhysicalDomainVm = e.SourceDropCommandParameter as DomainViewModel;

				if (sourcePhysicalDomainVm != null)
				{
					var targetLogicalVm = e.TargetDropCommandParameter as LogicalDeviceComponentViewModel;

					if (targetLogicalVm != null)
					{
						return targetLogicalVm.IsCompatibleWithPhysicalComponentDomain(sourcePhysicalDomainVm);
					}
				}
			}

			return false;
		}

		private void ExecuteLogicalExchangeDrop(object sender, DropCommandArgs e)
		{
			// The check is repeated because a drop can arrive without a prior CanExecute query,
			// and the cast results passed on below are non-null only after this check.
			if (CanExecuteLogicalExchangeDrop(sender, e))
			{
				LogicalDevicesEditingStatusManager.Instance.UpdateLogicalDeviceComponent(
						e.TargetDropCommandParameter as LogicalDeviceComponentViewModel,
						e.SourceDropCommandParameter as DomainViewModel);
			}
		}

		private void SelectAllButton_OnClick(object sender, RoutedEventArgs e)
		{
			var button = sender as PriroraButton;

			if (button == null)
			{
				return;
			}

			// The list box lives inside a data template, so it cannot be reached by field name and
			// has to be looked up through the template.
			var template = TryFindResource("DomainIoItemTemplate") as DataTemplate;

			if (template == null)
			{
				return;
			}

			// Climbs at most two visual levels to the ContentPresenter that instantiated the
			// template, button to StackPanel to presenter. Changing the template's nesting breaks
			// this lookup, and the method then silently does nothing.
			var presenter = button.FindVisualParent<ContentPresenter>(2);

			if (presenter == null)
			{
				return;
			}

			var listBox = template.FindName("DomainsListBox", presenter) as PriroraListBox;

			if (listBox == null)
			{
				return;
			}

			for (var i = 0; i < listBox.Items.Count; i++)
			{
				DomainViewModel domainVm = listBox.Items[i] as DomainViewModel;

				// Aliased domains, domains with a disconnected layer, and domains lacking an
				// operator layer are skipped. Items already selected are added again without a
				// check.
				if ((domainVm != null) &&
					!domainVm.IsAliased &&
					!domainVm.HasDisconnectedLayer &&
					domainVm.HasOperatorLayer)
				{
					listBox.SelectedItems.Add(domainVm);
				}
			}
		}
	}
}
