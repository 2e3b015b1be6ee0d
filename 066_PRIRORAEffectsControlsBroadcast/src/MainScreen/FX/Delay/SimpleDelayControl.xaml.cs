/*
 * Hosts a simple delay panel; the constructor's InitializeComponent call loads all of its layout
 * from XAML.
 */
using System.Windows.Controls;
using PRIRORA.GUIFramework.Assigner;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Delay
{
    public partial class SimpleDelayControl : UserControl
    {
        public SimpleDelayControl()
        {
            InitializeComponent();
        }
    }
}
