/*
 * Code-behind for a navigator control with two dependency properties: the horizontal alignment of
 * a filter popout, and a UseLabels flag. The device and labels button click handlers are the only
 * code here that write UseLabels; one sets it to false and the other to true, so the two buttons
 * switch a single boolean.
 */
namespace PRIRORA.Routing.Views.Broadcast
{
    using PRIRORA.WpfCustomControls;
    using System.Windows;
    using System.Windows.Controls;

    public partial class Navigator
    {
        public Navigator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is HorizontalAlignment.Right, which applies until a binding or setter
        /// supplies another value.
        /// </summary>
        public static readonly DependencyProperty FilterPopoutHorizontalAlignmentProperty = 
            DependencyProperty.Register("FilterPopoutHorizontalAlignment", typeof(HorizontalAlignment), typeof(Navigator),
                new PropertyMetadata(HorizontalAlignment.Right));

        public HorizontalAlignment FilterPopoutHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(FilterPopoutHorizontalAlignmentProperty); }
            set { SetValue(FilterPopoutHorizontalAlignmentProperty, value); }
        }
        /// <summary>
        /// The default is false, so the control starts with the device option in effect.
        /// </summary>
        public static readonly DependencyProperty UseLabelsProperty =
            DependencyProperty.Register("UseLabels", typeof(bool), typeof(Navigator),
                new PropertyMetadata(false));

        public bool UseLabels
        {
            get { return (bool)GetValue(UseLabelsProperty); }
            set { SetValue(UseLabelsProperty, value); }
        }

        /// <summary>
        /// Checked is read before the button toggles, so false means the device option is being
        /// switched on. A sender that is not a PriroraButton gives null and throws.
        /// </summary>
        private void DeviceButton_Click(object sender, RoutedEventArgs e)
        {
            var deviceButton = sender as PriroraButton;
            if (deviceButton.Checked == false)
            {
                UseLabels = false;
            }
        }

        /// <summary>
        /// Mirrors DeviceButton_Click and sets UseLabels to true when Checked is false; when
        /// Checked is true, UseLabels is left unchanged.
        /// </summary>
        private void LabelsButton_Click(object sender, RoutedEventArgs e)
        {
            var deviceButton = sender as PriroraButton;
            if (deviceButton.Checked == false)
            {
                UseLabels = true;
            }
        }
    }
}
