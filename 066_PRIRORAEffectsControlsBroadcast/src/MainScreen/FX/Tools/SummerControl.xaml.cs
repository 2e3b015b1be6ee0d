/*
 * Code-behind for a WPF user control defined wholly in XAML; it adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.Effects.ViewModels.Common;
using PRIRORA.Effects.ViewModels;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for SummerControl.xaml
    /// </summary>
    public partial class SummerControl : UserControl
    {

        public SummerControl()
        {
            // Loads the XAML-declared element tree.
            InitializeComponent();
        }
    }
}
