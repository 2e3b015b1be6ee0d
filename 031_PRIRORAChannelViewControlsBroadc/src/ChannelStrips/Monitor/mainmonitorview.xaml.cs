using PRIRORA.Severity;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using PRIRORA.WpfCustomControls;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.Monitor
{
	public partial class MainMonitorView : UserControl
	{
		// Logging
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MainMonitorView", SourceLevels.Warning, !ProcessUtil.IsInDesignMode);

		// Button names for external popup
		private static readonly string External1ButtonName = "External1MonitorView";
		private static readonly string External2ButtonName = "External2MonitorView";

		//_ Fields ========================================================================

		/// <summary>
		/// External date source select popup - lazy initialised
		/// </summary>
		private MonitorSourceSelectionPopupView m_monitorSourceSelectPopup;
		/// <summary>
		/// Colour of button borders when active
		/// </summary>
		private readonly Brush m_activeColor;
		/// <summary>
		/// Data context that we're listening for changes on
		/// </summary>
		private MainMonitorViewModel m_dataContext;
		/// <summary>
		/// Stop recursion from dataContext_PropertyChanged
		/// </summary>
		private bool m_ignoreDataContextChanged = false;

		//_ Constructors ==================================================================
		public MainMonitorView()
		{
			// InitializeComponent must run first so the named borders and buttons exist before any
			// handler below can touch them.
			InitializeComponent();
			// Falls back to a semi-transparent white brush when the theme resource is absent, so
			// the highlight is never null.
			m_activeColor = (Brush)TryFindResource("BorderBrush.Grey1");
			if (m_activeColor == null)
			{
				m_activeColor = new SolidColorBrush(Colors.White) { Opacity = 0.8 };
			}

			// Hookup event handlers
			Loaded += MainMonitorView_Loaded;
			// Unloaded drops the view model subscription; Loaded and DataContextChanged both call
			// Initialise, which only subscribes when none is held, so a reload re-subscribes
			// without doubling the handler.
			Unloaded += MainMonitorView_Unloaded;
			DataContextChanged += MainMonitorView_DataContextChanged;
		}

		//_ Event Handlers ================================================================
		private void MainMonitorView_Unloaded(object sender, RoutedEventArgs e)
		{
			// Unloading releases the PropertyChanged handler so the view model does not keep this
			// view alive.
			Dispose();
		}
		private void MainMonitorView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Initialise();
		}
		private void MainMonitorView_Loaded(object sender, RoutedEventArgs e)
		{
			Initialise();
		}

		// External 1, 2 Monitor select popup handlers
		private void ExternalMonitorButton_HoldReleased(object sender, RoutedEventArgs e)
		{
			// Holding a button opens the source popup only when the view model is present; a short
			// press goes to the button's own assigner control instead.
			if (DataContext is MainMonitorViewModel)
			{
				var button = sender as HoldButton;
				if (button != null && !String.IsNullOrWhiteSpace(button.Name))
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "ExternalMonitorButton_HoldReleased - " + button.Name);

					// Check for an existing popup
					CheckForExternalPopup();

					// Attach the appropriate data context
					AttachDataContextToExternalPopup(button.Name);

					// Place the appropriate button hightlight
					PlaceButtonPopupHighlight(button.Name);

					// Show the popup
					m_monitorSourceSelectPopup.IsOpen = true;
				}
			}
		}

		/// <summary>
		/// A short press sends to the button's own data context, not the view model, so it does
		/// nothing unless that context is a LedSwitchAssignerControlViewModel.
		/// </summary>
		private void ExternalMonitorButton_PressReleased(object sender, RoutedEventArgs e)
		{
			var button = sender as HoldButton;
			if (button != null)
			{
				// Get control to send from data context
				var masterButton = button.DataContext as LedSwitchAssignerControlViewModel;
				if (masterButton != null)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "ExternalMonitorButton_PressReleased - " + button.Name);

					// Send the press
					masterButton.SendPress();
				}
			}
		}
		
		// Main preset store/recall handlers
		private void MainPresetLevelControl_HoldReleased(object sender, RoutedEventArgs e)
		{
			var vm = DataContext as MainMonitorViewModel;
			if (vm != null)
			{
				vm.StoreMainMonitorPreset.SendPress();
			}
		}

		private void MainPresetLevelControl_PressReleased(object sender, RoutedEventArgs e)
		{
			var vm = DataContext as MainMonitorViewModel;
			if (vm != null)
			{
				vm.RecallMainMonitorPreset.SendPress();
			}
		}

		// Alt trim preset store/recall handlers
		private void AltTrimPresetControl_HoldReleased(object sender, RoutedEventArgs e)
		{
			var vm = DataContext as MainMonitorViewModel;
			if (vm != null)
			{
				vm.StoreAltTrimMonitorPreset.SendPress();
			}
		}

		private void AltTrimPresetControl_PressReleased(object sender, RoutedEventArgs e)
		{
			var vm = DataContext as MainMonitorViewModel;
			if (vm != null)
			{
				vm.RecallAltTrimMonitorPreset.SendPress();
			}
		}

		//_ Private Methods ===============================================================

		/// <summary>
		/// If we already have an external popup open close it so we can attach a new
		/// one to a different control
		/// </summary>
		private void CheckForExternalPopup()
		{
			// The popup is built once and reused for both external buttons; only its data context
			// and highlight change between them.
			if (m_monitorSourceSelectPopup == null)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "CheckForExternalPopup - Creating popup");

				// Construct a new popup
				m_monitorSourceSelectPopup = new MonitorSourceSelectionPopupView
				{
					Placement = PlacementMode.Left,
					PlacementTarget = GetExtPopupWindow(),
					HorizontalOffset = 2,
					VerticalOffset = 150
				};
				// Closed fires for both user and automatic closes, so the highlight and flag are
				// reset in one place.
				m_monitorSourceSelectPopup.Closed += ExternalMonitorView_Closed;
			}

			// Close the popup if it's already open
			if (m_monitorSourceSelectPopup.IsOpen)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "CheckForExternalPopup - Closing existing popup");

				// Close the popup
				m_monitorSourceSelectPopup.IsOpen = false;
				// Stop the monitor that we're listening to and drop the context
				m_ignoreDataContextChanged = false;
			}
		}

		/// <summary>
		/// Return the appropriate PROPSITE window for control placement
		/// </summary>
		/// <returns></returns>
		private UIElement GetExtPopupWindow()
		{
			// The popup is placed against the enclosing PopoutWindow rather than the button, so
			// the fixed offsets are relative to that window.
			return this.FindVisualParent<PopoutWindow>(1);
		}

		/// <summary>
		/// Attach the appropriate datacontext for popup control table in xml
		/// </summary>
		/// <param name="name"></param>
		private void AttachDataContextToExternalPopup(string name)
		{
			var vm = DataContext as MainMonitorViewModel;
			if (vm != null)
			{
				if (name.Equals(External1ButtonName))
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "AttachDataContextToExternalPopup - Ext1");
					// Fix WPF bug so the user control updates
					m_monitorSourceSelectPopup.DataContext = null;
					// Ext1 shows the sum labeller while the sum is enabled; this choice is only
					// made here, so a later change to the sum state needs this method to run
					// again.
					m_monitorSourceSelectPopup.DataContext = vm.Ext1SumEnable.BoolDisplayState ? vm.SourceExt1SumLabeller : vm.SourceExt1Labeller;
					// Only Ext1 sets the flag, because only its labeller choice depends on a view
					// model property that can change while the popup is open.
					m_ignoreDataContextChanged = true;
				}
				else if (name.Equals(External2ButtonName))
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "AttachDataContextToExternalPopup - Ext2");
					// Fix WPF bug so the user control updates
					m_monitorSourceSelectPopup.DataContext = null;
					m_monitorSourceSelectPopup.DataContext = vm.SourceExt2Labeller;
					m_ignoreDataContextChanged = false;
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "AttachDataContextToExternalPopup - Unknown button has been pressed");
				}
			}
		}

		/// <summary>
		/// Places the button popup highlight.
		/// </summary>
		/// <param name="name">The name.</param>
		private void PlaceButtonPopupHighlight(string name)
		{
			// Passing a name that matches neither button clears both highlights; the Closed
			// handler relies on this.
			m_extMonBorder1.BorderBrush = (name.Equals(External1ButtonName))
							    ? m_activeColor
							    : Brushes.Transparent;
			m_extMonBorder2.BorderBrush = (name.Equals(External2ButtonName))
							    ? m_activeColor
							    : Brushes.Transparent;
		}
		
		/// <summary>
		/// Event handler for when the Monitor source popup external view is closed automatically
		/// or by the user.  This resets the button selection highlight colour
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ExternalMonitorView_Closed(object sender, EventArgs e)
		{
			// Remove the border colour on the source selection buttons
			PlaceButtonPopupHighlight(string.Empty);
			// Stop the monitor that we're listening to and drop the context
			m_ignoreDataContextChanged = false;
		}

		/// <summary>
		/// Event handler for IsVisible changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TheMonitorView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Close any visible popup
			if ((!IsVisible) && (m_monitorSourceSelectPopup != null) && (m_monitorSourceSelectPopup.IsOpen))
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "TheMonitorView_IsVisibleChanged - Closing popup");

				// Closing here also raises Closed, which clears the highlight.
				m_monitorSourceSelectPopup.IsOpen = false;

				// Stop the monitor that we're listening to and drop the context
				m_ignoreDataContextChanged = false;
			}
		}

		/// <summary>
		/// Start tracking changes to the view model if it's the first call
		/// </summary>
		private void Initialise()
		{
			var vm = DataContext as MainMonitorViewModel;
			// Keeps the first view model only; a later DataContext change while one is held is not
			// subscribed until Unloaded clears it.
			if (vm != null && m_dataContext == null)
			{
				vm.PropertyChanged += DataContext_PropertyChanged;
				m_dataContext = vm;
			}
		}

		/// <summary>
		/// Stop tracking changed to the data context if it's been set
		/// </summary>
		private void Dispose()
		{
			if (m_dataContext != null)
			{
				m_dataContext.PropertyChanged -= DataContext_PropertyChanged;
				m_dataContext = null;
			}
		}

		//_ Event Handlers ================================================================
		/// <summary>
		/// Event handler for DataContext_PropertyChanged
		/// 
		/// To catch the case where the datacontext has been changed while the popup
		/// external monitor is open
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if ((m_monitorSourceSelectPopup != null) &&
				m_monitorSourceSelectPopup.IsOpen)
			{
				// Re-selects the Ext1 labeller when its legend changes while the Ext1 popup is
				// open; Ext2 is never rebound here because its flag is false.
				if (m_ignoreDataContextChanged && e.PropertyName.Equals("SelectSourceExt1NumberLegend"))
				{
					AttachDataContextToExternalPopup(External1ButtonName);
				}
			}
		}
	}

	// Monitor view converter for splitting up external monitor labels
	public class LegendSplittingConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var input = value as String;
			if (input == null)
			{
				// A non-string or null value leaves the target property unset rather than showing
				// an empty label.
				return DependencyProperty.UnsetValue;
			}

			// Every space becomes a line break, so "Ext 1 Mix" shows as three lines; consecutive
			// spaces give blank lines.
			return input.Replace(" ", "\n");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; values from the target are never written back.
			return DependencyProperty.UnsetValue;
		}
	}
}
