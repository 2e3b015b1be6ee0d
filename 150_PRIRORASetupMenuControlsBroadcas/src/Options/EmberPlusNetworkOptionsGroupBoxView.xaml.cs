/*
 * Partial code-behind with no base type declared here; its constructor calls InitializeComponent
 * to build the XAML-declared content.
 */
using System.Windows;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;

// ReSharper disable CheckNamespace

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class EmberPlusNetworkOptionsGroupBoxView
    {
        public EmberPlusNetworkOptionsGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
