/*
 * Creates a fixed number of extended labels and, on Load, binds each one within a shared
 * root-regularity assigner scope that carries the given name prefix. Before each label loads, the
 * scope's Regular is set to the label's position counted from one.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class ExtendedLabelGroupViewModel : ContainerViewModel
    {
        private readonly ObservableCollection<ExtendedLabelViewModel> _labels;
        private readonly string _controlNamePrefix;
        private readonly int _count;

        public ExtendedLabelGroupViewModel(int count, string controlNamePrefix)
        {
            _controlNamePrefix = controlNamePrefix;
            _count = count;
            // Enumerable.Range(1, count) yields count labels: zero gives an empty group, and a
            // negative count throws ArgumentOutOfRangeException.
            AddChildren(_labels = new ObservableCollection<ExtendedLabelViewModel>(Enumerable.Range(1, _count).Select(x => new ExtendedLabelViewModel())));
        }

        public ObservableCollection<ExtendedLabelViewModel> Labels => _labels;

        public override void Load()
        {
            base.Load();
            using (var scope = new AssignerScope
            {
                Regularity = NetworkTypes.AssignerRegularity.ROOT,
                Regular = NetworkTypes.AssignerRegularityHelper.Min(NetworkTypes.AssignerRegularity.ROOT),
                NamePrefix = _controlNamePrefix
            })
            {
                for (var i = 1; i <= _count; i++)
                {
                    // The loop overwrites the initial Regular; with a count of 3, labels[0], [1]
                    // and [2] load with Regular 1, 2 and 3.
                    scope.Regular = i;
                    _labels[i - 1].LoadInScope(scope);
                }
            }
        }
    }
}
