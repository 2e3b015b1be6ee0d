/*
 * Partial code-behind whose constructor just runs InitializeComponent to load the paired XAML
 * markup.
 */
using System.Windows;

// ReSharper disable CheckNamespace

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class FftOverlayGlobalSettings
    {
        public FftOverlayGlobalSettings()
        {
            InitializeComponent();
        }
    }
}
