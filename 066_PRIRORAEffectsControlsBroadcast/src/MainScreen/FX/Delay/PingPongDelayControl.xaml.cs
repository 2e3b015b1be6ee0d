/*
 * Hosts a ping-pong delay panel; the constructor's InitializeComponent call loads all of its
 * layout from XAML.
 */
using System.Windows.Controls;
using PRIRORA.GUIFramework.Assigner;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Delay
{
    public partial class PingPongDelayControl : UserControl
    {
        public PingPongDelayControl()
        {
            InitializeComponent();
        }

    }
}
