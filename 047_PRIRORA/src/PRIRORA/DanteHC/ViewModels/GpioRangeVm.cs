/*
 * Holds a fixed block of twelve inputs and twelve outputs. The constructor fills both read-only
 * collections and then passes their items on as children. The collections are set only during
 * construction, and callers cannot add or remove items through the wrappers.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteHC.ViewModels
{
    public class GpioRangeVm : ContainerViewModel, IGpioRangeVm
    {
        #region Fields

        private ReadOnlyObservableCollection<IGpiVm> _gpis;
        private ReadOnlyObservableCollection<IGpoVm> _gpos;

        #endregion

        public GpioRangeVm()
        {
            // Build must run first, because Gpis and Gpos stay null until it sets them, and the
            // two calls below would fail on them.
            Build();
            // Cast works because Build creates only GpiVm and GpoVm items. Any other IGpiVm or
            // IGpoVm would make Cast throw while the children are enumerated.
            AddChildren(Gpis.Cast<GpiVm>());
            AddChildren(Gpos.Cast<GpoVm>());
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IGpiVm> Gpis
        {
            get { return _gpis; }
            private set { _gpis = value; }
        }

        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IGpoVm> Gpos
        {
            get { return _gpos; }
            private set { _gpos = value; }
        }

        private void Build()
        {
            // Range(1, 12) gives numbers 1 through 12, so the first input has GpiNumber 1 and the
            // last has 12. ToArray creates the items once, before they go into the collection.
            Gpis = new ReadOnlyObservableCollection<IGpiVm>(new ObservableCollection<IGpiVm>(
                Enumerable.Range(1, 12)
                    .Select(i => new GpiVm {GpiNumber = i})
                    .ToArray()));

            Gpos = new ReadOnlyObservableCollection<IGpoVm>(new ObservableCollection<IGpoVm>(
                Enumerable.Range(1, 12)
                    .Select(i => new GpoVm {GpoNumber = i})
                    .ToArray()));
        }
    }
}
