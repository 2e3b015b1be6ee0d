using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.EQFilters
{
    /// <summary>
    /// Interaction logic for AllocatedProcessButtonView.xaml
    /// </summary>
    public partial class AllocatedProcessButtonView : ContentControl
    {
        /// <summary>
        /// Loads the layout from AllocatedProcessButtonView.xaml; the XAML-defined content and
        /// named elements exist only after InitializeComponent returns, so construction logic
        /// belongs after it.
        /// </summary>
        public AllocatedProcessButtonView()
        {
            InitializeComponent();
        }
    }
}
