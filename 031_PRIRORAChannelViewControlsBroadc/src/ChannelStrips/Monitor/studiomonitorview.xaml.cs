/*
 * Binds the studio monitor source-selection popup to a StudioMonitorViewModel whenever the data
 * context changes, outlines the selector button while the popup menu is open, and unchecks the
 * popup when the view is hidden.
 */
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.Monitor
{
	public partial class StudioMonitorView : UserControl
	{
		/// <summary>
		/// Colour of button borders when active
		/// </summary>
		private readonly Brush m_activeColor;

		public StudioMonitorView()
		{
			InitializeComponent();
			// Falls back to 80% opaque white when the BorderBrush.Grey1 resource is not found.
			m_activeColor = (Brush)TryFindResource("BorderBrush.Grey1");
			if (m_activeColor == null)
			{
				m_activeColor = new SolidColorBrush(Colors.White) { Opacity = 0.8 };
			}

			DataContextChanged += StudioMonitorView_DataContextChanged;
			// The popup is created by InitializeComponent, so these subscriptions must follow it.
			m_studioMonitorSourceSelectionPopup.PopupMenu.Opened += PopupMenu_Opened;
			m_studioMonitorSourceSelectionPopup.PopupMenu.Closed += PopupMenu_Closed;
		}

		private void StudioMonitorView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			DeployAddin();
		}

		private void DeployAddin()
		{
			var vm = DataContext as StudioMonitorViewModel;
			if (vm != null)
			{
				m_studioMonitorSourceSelectionPopup.DataContext = vm;
				// The popup takes the whole view model while its menu gets only the labeller; a
				// context of any other type leaves both unchanged.
				m_studioMonitorSourceSelectionPopup.PopupMenu.DataContext = vm.MonitorSourceLabeller;
			}
		}

		private void PopupMenu_Opened(object sender, System.EventArgs e)
		{
			m_btnborder.BorderBrush = m_activeColor;
		}

		private void PopupMenu_Closed(object sender, System.EventArgs e)
		{
			m_btnborder.BorderBrush = Brushes.Transparent;
		}

		/// <summary>
		/// Event handler for IsVisible changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TheStudioMonitorView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Acts only when the view becomes hidden while the popup is checked.
			if (!IsVisible && m_studioMonitorSourceSelectionPopup != null && m_studioMonitorSourceSelectionPopup.Checked)
			{
				m_studioMonitorSourceSelectionPopup.Checked = false;
			}
		}
	}
}
