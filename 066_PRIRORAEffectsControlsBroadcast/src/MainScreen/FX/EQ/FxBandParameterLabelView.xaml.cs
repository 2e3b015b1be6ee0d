/*
 * Builds a band parameter label view whose layout comes wholly from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.EQ
{
    public partial class FxBandParameterLabelView : UserControl
    {
        public FxBandParameterLabelView()
        {
            InitializeComponent();
        }
    }
}
