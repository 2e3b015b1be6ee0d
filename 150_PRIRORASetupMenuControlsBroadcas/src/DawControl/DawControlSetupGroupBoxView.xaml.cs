/*
 * Code-behind for a WPF GroupBox whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA;
// ReSharper disable CheckNamespace
namespace PRIRORA.SetupMenu.Controls.Broadcast.DawControl
{
    public partial class DawControlSetupGroupBoxView : GroupBox
    {
        public DawControlSetupGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
