/*
 * Code-behind for a UserControl that loads its XAML and, outside the designer, creates a
 * TouchContextMenu with StaysOpen set to false. At design time the field stays null.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for ProductionAutomationSetup.xaml
    /// </summary>
    public partial class ProductionAutomationSetup : UserControl
    {
        readonly TouchContextMenu _touchContextMenu;

        public ProductionAutomationSetup()
        {
            InitializeComponent();
            // This check keeps the custom menu from being built inside the XAML designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
                _touchContextMenu = new TouchContextMenu(){StaysOpen = false};

        }

    }
}
