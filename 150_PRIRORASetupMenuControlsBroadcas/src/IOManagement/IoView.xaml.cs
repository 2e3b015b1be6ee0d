/*
 * Forwards selection changes from physical device lists to the logical devices builder, and clears
 * those selections when the builder reports that its domain groups were cleared. Added items go to
 * AddDomains and removed items to RemoveDomains on the builder reached through the DataContext.
 * The view subscribes to the builder's ClearedDomainGroups event on load and on each DataContext
 * change, and unsubscribes on unload, tracking one subscribed builder at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.SetupMenu.ViewModels.Broadcast.IOManagement;
using PRIRORA.WpfCustomControls;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <summary>
	/// Displays and manages IO for the Broadcast Setup Menu page.
	/// </summary>
	public partial class IoView
	{
		#region Fields

		/// <summary>
		/// Holds the builder whose ClearedDomainGroups event is handled, or null when none is.
		/// Detaching uses this stored instance because the DataContext may already point to a
		/// different builder.
		/// </summary>
		private LogicalDevicesBuilderViewModel _clearedDomainGroups;
		#endregion

		#region Constructor

		public IoView()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns null both when there is no DataContext and, after tracing an error, when it has
		/// another type, so callers need only a null check.
		/// </summary>
		private IoManagementViewModel IoManagementViewModel
		{
			get
			{
				var dataContext = DataContext;

				if (dataContext == null)
				{
					return null;
				}

				var viewModel = dataContext as IoManagementViewModel;

				if (viewModel == null)
				{
					global::SetupMenu.Controls.Broadcast.Tracing.Source.TraceEvent(TraceEventType.Error, 0,
							"IoView: DataContext is {0} but expected {1}.",
							dataContext.GetType(), typeof(IoManagementViewModel));
					return null;
				}

				return viewModel;
			}
		}

		private LogicalDevicesBuilderViewModel LogicalDevicesBuilder
		{
			get
			{
				var viewModel = IoManagementViewModel;

				if (viewModel == null)
				{
					return null;
				}

				return viewModel.Logicals.Builder;
			}
		}

		#endregion

		private void UpdateBuilderDomains(IEnumerable<DomainViewModel> add, IEnumerable<DomainViewModel> remove)
		{
			var builderViewModel = LogicalDevicesBuilder;

			if (builderViewModel == null)
			{
				return;
			}

			builderViewModel.AddDomains(add);
			builderViewModel.RemoveDomains(remove);
		}

		private void AttachToBuilder()
		{
			var builderViewModel = LogicalDevicesBuilder;

			// The field check stops a second attach, such as Loaded following DataContextChanged,
			// from subscribing twice.
			if (builderViewModel != null && _clearedDomainGroups == null)
			{
				builderViewModel.ClearedDomainGroups += LogicalDevicesBuilder_ClearedDomainGroups;
				_clearedDomainGroups = builderViewModel;
			}
		}

		private void DetachFromBuilder()
		{
			if (_clearedDomainGroups != null)
			{
				_clearedDomainGroups.ClearedDomainGroups -= LogicalDevicesBuilder_ClearedDomainGroups;
				_clearedDomainGroups = null;
			}
		}

		#region Event Handlers

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			// Detaching first stops the old DataContext's builder from reaching this view before
			// the new one is attached.
			DetachFromBuilder();
			AttachToBuilder();
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			AttachToBuilder();
		}

		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			DetachFromBuilder();
		}

		private void LogicalDevicesBuilder_ClearedDomainGroups(object sender, EventArgs eventArgs)
		{
			ClearPhysicalDevicesSelections();
		}

		private void PhysicalDevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A null list yields an empty sequence, and items that are not DomainViewModel are
			// skipped.
			Func<IEnumerable, IEnumerable<DomainViewModel>> resolve =
					sequence => sequence != null ? sequence.OfType<DomainViewModel>() : Enumerable.Empty<DomainViewModel>();

			UpdateBuilderDomains(resolve(e.AddedItems), resolve(e.RemovedItems));
		}

		private void ClearPhysicalDevicesSelections()
		{
			FirstPhysicalDevicesListView.ClearSelections();
			SecondPhysicalDevicesListView.ClearSelections();
		}

		#endregion
	}
}
