using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for ExternalScreenGroupBoxView.xaml
    /// </summary>
    public partial class ExternalScreenGroupBoxView : GroupBox
    {
        #region Constructor
        /// <summary>
		///  Initializes a new instance of ExternalScreenGroupBoxView class
		/// </summary>
        public ExternalScreenGroupBoxView()
        {
            // Loads the XAML layout; the view keeps no state of its own and takes its bindings
            // from whatever DataContext the parent supplies.
            InitializeComponent();
        }
        #endregion Constructor
    }
}
