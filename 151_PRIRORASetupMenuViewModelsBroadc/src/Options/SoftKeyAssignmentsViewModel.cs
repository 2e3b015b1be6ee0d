/*
 * Creates one SelectedFunctionViewModel per soft key in a group and binds each to its assigner
 * controls on Load. For a group with four keys, the children have Index 1 to 4. They are loaded
 * with scope Index 1 to 4 under the SoftKeyGroup regularity, with Regular 0 and no name prefix.
 */
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class SoftKeyAssignmentsViewModel : ContainerViewModel
    {
        public SoftKeyAssignmentsViewModel(SoftKeyGroupId group)
        {
            AddChildren(SelectedFunctions = new System.Collections.ObjectModel.ReadOnlyObservableCollection<SelectedFunctionViewModel>(
                            new System.Collections.ObjectModel.ObservableCollection<SelectedFunctionViewModel>(
                                System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(1, SoftKeyGroupIdUtils.NumberOfSoftKeys(group)), (int index) => new SelectedFunctionViewModel(index, group)))));
        }

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<SelectedFunctionViewModel> SelectedFunctions { get; private set; }

        public override void Load()
        {
            // The counter starts at 1 to match the 1-based indexes the children were created with.
            // The same scope object is reused for every child, with only Index changed each time.
            int i = 1;
            base.Load();
            var assignerScope = new AssignerScope { Regularity = AssignerRegularity.SoftKeyGroup, Regular = 0, NamePrefix = string.Empty };
            foreach (SelectedFunctionViewModel selectedFunction in SelectedFunctions)
            {
                assignerScope.Index = i;
                selectedFunction.LoadInScope(assignerScope);
                i++;
            }
        }
    }
}
