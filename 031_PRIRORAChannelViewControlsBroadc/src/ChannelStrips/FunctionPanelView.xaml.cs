/*
 * Forwards encoder gestures from the view to the view model's switch and touch inputs. It also
 * turns off the encoder glow while the hosting window's details view is visible; that hook is made
 * on load, once the control sits in a window.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    public partial class FunctionPanelView
    {
        /// <summary>
        /// Stays null unless the hosting window implements IPopoutWindowParent and has a details
        /// view.
        /// </summary>
        private Control m_detailsView;

        public FunctionPanelView()
        {
            InitializeComponent();
            Loaded += FunctionPanelView_Loaded;
        }

        private void FunctionPanelView_Loaded(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow returns null until the control is in a window's tree, so this
            // lookup waits for Loaded rather than running in the constructor.
            if (Window.GetWindow(this) is IPopoutWindowParent parentWindow && parentWindow.DetailsView != null)
            {
                m_detailsView = parentWindow.DetailsView;
                m_detailsView.IsVisibleChanged += m_detailsView_IsVisibleChanged;
            }
        }

        private void m_detailsView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            EncoderView.SetEncoderGlowDisabled(m_detailsView.IsVisible);
        }

        private void OnEncoderDoubleClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is FunctionPanelViewModel functionPanelVm)
            {
                // A double click has no hold phase, so the whole pre-press, press and release
                // sequence is sent at once.
                functionPanelVm.EncoderSwitch.SendPrePress();
                functionPanelVm.EncoderSwitch.SendPress();
                functionPanelVm.EncoderSwitch.SendRelease();
            }
        }

        private void OnEncoderIsPressedChanged(object sender, PressEventArgs e)
        {
            if (DataContext is FunctionPanelViewModel functionPanelVm)
            {
                // Touch is split across two events: touch-down sends pre-press and press, and the
                // later touch-up sends release.
                if (e.PressState)
                {
                    functionPanelVm.EncoderTouch.SendPrePress();
                    functionPanelVm.EncoderTouch.SendPress();
                }
                else
                {
                    functionPanelVm.EncoderTouch.SendRelease();
                }
            }
        }
    }
}
