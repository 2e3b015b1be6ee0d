namespace PRIRORA.SetupMenu.Controls.Broadcast.DawControl
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DawControlGroupBoxView.xaml
    /// </summary>
    public partial class DawControlGroupBoxView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DawControlGroupBoxView"/> class.
        /// </summary>
        public DawControlGroupBoxView()
        {
            // Loads the group box content from XAML; named child elements are null until this call
            // returns.
            InitializeComponent();
        }
    }
}
