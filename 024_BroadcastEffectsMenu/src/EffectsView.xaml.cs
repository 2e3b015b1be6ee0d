using System.Windows.Controls;

namespace BroadcastEffectsMenu
{
    /// <summary>
    /// Interaction logic for EffectsView.xaml
    /// </summary>
    public partial class EffectsView : UserControl
    {
        /// <summary>
        /// Class name must stay equal to x:Class in EffectsView.xaml, or the generated partial will
        /// not merge.
        /// </summary>
        public EffectsView()
        {
            this.InitializeComponent();
        }
    }
}
