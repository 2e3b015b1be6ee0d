/*
 * Holds sixteen VCA detail entries, numbered 1 to 16, plus a paging control and a page title
 * control. PagePrev and PageNext request the paging value moved by the list size. Load opens a
 * shared scope with regular 1, index 0 and an empty prefix. There it binds Paging and PageTitle
 * under "VCADetails." names, then loads the children in the same scope.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Channel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class VcasViewModel : ContainerViewModel
    {
        private ObservableCollection<VcaDetailsViewModel> vcaList;

        private IntAssignerControlViewModel paging;

        private StringAssignerControlViewModel pageTitle;

        public VcasViewModel()
        {
            // Count supplies the 16 entries, numbered from 1.
            AddChildren(Vcas = new ObservableCollection<VcaDetailsViewModel>(Enumerable.Range(1, Count).Select(i => new VcaDetailsViewModel { Number = i })));
            AddChildren(Paging = new IntAssignerControlViewModel(), PageTitle = new StringAssignerControlViewModel());
        }

        public int Count { get { return 16; } }

        public ObservableCollection<VcaDetailsViewModel> Vcas
        {
            get
            {
                return vcaList;
            }
            private set { vcaList = value; }
        }

        public IntAssignerControlViewModel Paging
        {
            get
            {
                return paging;
            }
            private set { paging = value; }
        }

        public StringAssignerControlViewModel PageTitle
        {
            get
            {
                return pageTitle;
            }
            private set { pageTitle = value; }
        }

        /// <summary>
        /// Requests one page back by the list size: a value of 17 becomes a request for 1. No lower
        /// bound is applied here.
        /// </summary>
        public void PagePrev()
        {
            int v = Paging.IntValue;
            Paging.RequestSetValue(v - Vcas.Count);
        }

        /// <summary>
        /// Requests one page forward: a value of 1 becomes a request for 17.
        /// </summary>
        public void PageNext()
        {
            int v = Paging.IntValue;
            Paging.RequestSetValue(v + Vcas.Count);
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
                // Both page controls are bound before the children load.
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {
                        Paging, "VCADetails.Paging"
                    },
                    {
                        PageTitle, "VCADetails.PageTitle"
                    },
                });

                LoadAllScopedChildren(assignerScope);
            }
        }
    }
}
