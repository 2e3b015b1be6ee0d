using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    /// <summary>
    /// Interaction logic for RacksView.xaml
    /// </summary>
    public partial class RacksView : UserControl
    {
        /// <summary>
        /// Only loads the XAML. This view has no logic in code.
        /// </summary>
        public RacksView()
        {
            InitializeComponent();
        }
    }
}
