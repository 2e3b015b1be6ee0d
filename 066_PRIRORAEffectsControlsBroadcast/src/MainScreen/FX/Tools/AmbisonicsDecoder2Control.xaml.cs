/*
 * Code-behind for a user control; the constructor only loads the XAML layout through
 * InitializeComponent and adds no behavior.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for AmbisonicsDecoder2Control.xaml
    /// </summary>
    public partial class AmbisonicsDecoder2Control : UserControl
    {
        public AmbisonicsDecoder2Control()
        {
            InitializeComponent();
        }
    }
}
