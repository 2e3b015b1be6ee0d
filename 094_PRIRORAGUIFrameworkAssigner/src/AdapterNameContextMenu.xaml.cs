using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Context menu showing available network adapter names.
    /// </summary>
    public partial class AdapterNameContextMenuButton
    {
        public AdapterNameContextMenuButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called with the menu item the user picked; does nothing unless the DataContext is a
        /// NetworkAdapterSelectionViewModel.
        /// </summary>
        protected override void SelectValueFromMenuItem(MenuItem menuItem)
        {
            if (DataContext is NetworkAdapterSelectionViewModel vm)
            {
                // A CommandParameter that is not a string reaches the view model as null.
                vm.DoSelectAdapter(menuItem.CommandParameter as string);
            }
        }
    }
}
