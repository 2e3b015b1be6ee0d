/*
 * Holds sixteen mute group detail entries, numbered 1 to 16, and a paging control that moves the
 * page in steps of the list size. Load binds the paging control as "MGDetails.Paging" in a shared
 * scope with regular 1, index 0 and an empty prefix. It then loads the children in that same
 * scope.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Channel;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class MuteGroupsViewModel : ContainerViewModel
    {
        private ObservableCollection<MuteGroupDetailsViewModel> muteGroupList;

        private IntAssignerControlViewModel paging;

        public MuteGroupsViewModel()
        {
            // Count is read here, so its fixed value of 16 sets how many entries exist.
            AddChildren(MuteGroups = new ObservableCollection<MuteGroupDetailsViewModel>(Enumerable.Range(1, Count).Select(i => new MuteGroupDetailsViewModel { Number = i })));
            AddChildren(Paging = new IntAssignerControlViewModel());
        }

        public int Count { get { return 16; } }

        public ObservableCollection<MuteGroupDetailsViewModel> MuteGroups
        {
            get
            {
                return muteGroupList;
            }
            private set { muteGroupList = value; }
        }

        public IntAssignerControlViewModel Paging
        {
            get
            {
                return paging;
            }
            private set { paging = value; }
        }

        public string PageTitleString
        {
            get
            {
                return "MUTE GROUP";
            }
        }

        /// <summary>
        /// Requests the paging value one page lower. With 16 entries, a value of 33 becomes a
        /// request for 17. No lower bound is applied here.
        /// </summary>
        public void PagePrev()
        {
            int v = Paging.IntValue;
            Paging.RequestSetValue(v - MuteGroups.Count);
        }

        /// <summary>
        /// The same step upward: a value of 17 becomes a request for 33.
        /// </summary>
        public void PageNext()
        {
            int v = Paging.IntValue;
            Paging.RequestSetValue(v + MuteGroups.Count);
        }

        public override void Load()
        {
            base.Load();

            using (AssignerScope assignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.Shared,
                Regular = 1,
                Index = 0,
                NamePrefix = "",
            })
            {
                // Paging is bound before the children load.
                Paging.BuildAssignerControl(assignerScope, "MGDetails.Paging");

                LoadAllScopedChildren(assignerScope);
            }
        }
    }
}
