namespace PRIRORA.SetupMenu.Controls.Broadcast.Routing
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for QueriesView.xaml
    /// </summary>
    public partial class QueriesView : UserControl
    {
     
        public QueriesView()
        {
            // The XAML-defined content exists only after this call, so any setup added here must
            // follow it.
            InitializeComponent();
        }
    }
}
