/*
 * A popup menu button whose popup is set in code to a MonitorSourceSelectionPopupView, exposing
 * two bindable string properties for its title and content.
 */
using System.Windows;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.Monitor
{
    /// <summary>
    /// Interaction logic for StudioMonitorSourceSelectionButton.xaml
    /// </summary>
    public partial class StudioMonitorSourceSelectionButton : PRIRORA.WpfCustomControls.PriroraPopupMenuButton
    {

        public StudioMonitorSourceSelectionButton()
        {
            // PopupMenu is assigned after the XAML loads, so it overrides any popup the markup may
            // have set.
            InitializeComponent();

            // Fix up the popup to use the MonitorSourceSelectionPopupView control
            this.PopupMenu = new MonitorSourceSelectionPopupView();
        }

        #region Properties

        /// <summary>
        /// The empty-string default means readers get "" rather than null until a value is set or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty ButtonTitleProperty =
            DependencyProperty.Register("ButtonTitle", typeof(string),
                typeof(StudioMonitorSourceSelectionButton), new PropertyMetadata(""));

        public string ButtonTitle
        {
            get { return (string)GetValue(ButtonTitleProperty); }
            set { SetValue(ButtonTitleProperty, value); }
        }

        /// <summary>
        /// Same empty-string default as ButtonTitle.
        /// </summary>
        public static readonly DependencyProperty ButtonContentProperty =
            DependencyProperty.Register("ButtonContent", typeof(string),
                typeof(StudioMonitorSourceSelectionButton), new PropertyMetadata(""));

        public string ButtonContent
        {
            get { return (string)GetValue(ButtonContentProperty); }
            set { SetValue(ButtonContentProperty, value); }
        }

        #endregion

    }
}
