/*
 * The RemoteMachineListView code-behind adds no members or logic; its constructor only builds the
 * content declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.Utils;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for RemotemachinelistView.xaml.
    /// </summary>
    public partial class RemoteMachineListView : UserControl
    {
        public RemoteMachineListView()
        {
            InitializeComponent();
        }

    }
}
