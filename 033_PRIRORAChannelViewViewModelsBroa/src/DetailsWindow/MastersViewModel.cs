/*
 * Creates sixteen master detail view models as children and loads all of them in one shared
 * assigner scope.
 */
using PRIRORA.ViewModel.Channel;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow {
    public class MastersViewModel : ContainerViewModel {
        #region Fields

        private ObservableCollection<MasterDetailsViewModel> _masters;

        #endregion

        public MastersViewModel() {
            AddMasters();
        }

        #region Properties

        public ObservableCollection<MasterDetailsViewModel> Masters {
            get { return _masters; }
            private set { _masters = value; }
        }


        /// <summary>
        /// Fixed size of the list; AddMasters uses Range(1, Count), so the masters are numbered 1
        /// to 16, not from 0.
        /// </summary>
        public int Count => 16;

        #endregion

        private void AddMasters() {
            AddChildren(Masters = new ObservableCollection<MasterDetailsViewModel>(Enumerable
                .Range(1, Count).Select(i => new MasterDetailsViewModel { Number = i })));
        }

        public override void Load() {
            base.Load();
            // Index is 1 here, while the Insert and Pan panels use 0. The same single scope is
            // used for every child.
            using (var scope = new AssignerScope { Regularity = NetworkTypes.AssignerRegularity.RegRegIndReg, Regular = 1, Index = 1, NamePrefix = "" }) {
                LoadAllScopedChildren(scope);
            }
        }
    }
}
