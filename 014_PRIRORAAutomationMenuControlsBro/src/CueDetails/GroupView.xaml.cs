/*
 * Turns clicks on group items into group selection on the GroupViewModel in the DataContext. The
 * group id comes from the clicked element's own DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.AutomationMenu.ViewModels;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails
{
    /// <summary>
    /// Interaction logic for GroupView.xaml
    /// </summary>
    public partial class GroupView : UserControl
    {
        public GroupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selecting the group that is already selected passes 0 to SetGroup, and any other group
        /// passes its own id. For example, with group 3 selected, clicking 3 sends 0 and clicking 5
        /// sends 5.
        /// </summary>
        private void FormatPciture(int value)
        {
            GroupViewModel vm = DataContext as GroupViewModel;

            if (vm != null)
            {
                (DataContext as GroupViewModel).SetGroup(vm.SelectedCueGroup == value ? 0 : value);
            }
        }

        private void Group_OnClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                if (element.DataContext is GroupViewModel.GroupIdViewModel)
                {
                    FormatPciture((element.DataContext as GroupViewModel.GroupIdViewModel).GroupId);
                }
            }
        }
    }
}
