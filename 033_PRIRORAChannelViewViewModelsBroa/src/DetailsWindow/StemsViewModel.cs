/*
 * Creates sixty-four stem detail view models as children and loads all of them in one shared
 * assigner scope.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow {
    public class StemsViewModel : ContainerViewModel {
        #region Fields

        private ObservableCollection<StemDetailsViewModel> _stems;

        #endregion

        public StemsViewModel() {
            AddStems();
        }

        #region Properties

        public ObservableCollection<StemDetailsViewModel> Stems {
            get { return _stems; }
            private set { _stems = value; }
        }


        /// <summary>
        /// Fixed size of the list; AddStems uses Range(1, Count), so the stems are numbered 1 to
        /// 64.
        /// </summary>
        public int Count => 64;

        #endregion

        private void AddStems() {
            AddChildren(Stems = new ObservableCollection<StemDetailsViewModel>(Enumerable
                .Range(1, Count).Select(i => new StemDetailsViewModel { Number = i })));
        }

        public override void Load() {
            base.Load();
            // The settings match the masters panel: RegRegIndReg, Regular 1 and Index 1, with one
            // scope used for every child.
            using (var scope = new AssignerScope { Regularity = NetworkTypes.AssignerRegularity.RegRegIndReg, Regular = 1, Index = 1, NamePrefix = "" }) {
                LoadAllScopedChildren(scope);
            }
        }
    }
}
