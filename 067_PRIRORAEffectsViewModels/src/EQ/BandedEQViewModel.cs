/*
 * Splits an ordered list of EQ bands into three overlapping groups of twelve and keeps the
 * selected group in step with whichever band is chosen. The constructor snapshots the bands,
 * builds the groups and a selector over them, and subscribes to each band's Chosen event. Choosing
 * a band asks the selector for the group that holds its number.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.Effects.ViewModels.Common;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.Effects.ViewModels.EQ
{
    public abstract class BandedEQViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Band count per group; the second and third groups each start BandGroupSize - 2 bands
        /// after the previous one, so neighbouring groups share two bands.
        /// </summary>
        public const int BandGroupSize = 12;

        private readonly ObservableCollection<BandViewModel> bandCollection;
        private readonly BandGroupSelectorViewModel bandGroupSelector;
        private readonly GainViewModel gain;
        private BandGroupViewModel bandGroup1;
        private BandGroupViewModel bandGroup2;
        private BandGroupViewModel bandGroup3;

        protected BandedEQViewModel(IEnumerable<BandViewModel> bands)
        {
            // ToArray enumerates the input once, so later changes to the source sequence do not
            // reach Bands; the assignment inside the call also makes Bands non-null before the
            // group queries below read it.
            AddChildren(bandCollection = new ObservableCollection<BandViewModel>(bands.ToArray()));

            // With 32 bands, group 1 takes indices 0–11, group 2 skips 10 and takes 10–21, and
            // group 3 skips 20 and takes 20–31; with fewer bands the later groups come out shorter
            // or empty.
            AddChildren(
                bandGroupSelector = new BandGroupSelectorViewModel(
                    BandGroup1 = new BandGroupViewModel(groupIndex: 1, childBandViewModels: Bands.Take(BandGroupSize)), 
                    BandGroup2 = new BandGroupViewModel(groupIndex: 2, childBandViewModels: Bands.Skip(BandGroupSize - 2).Take(BandGroupSize)),
                    BandGroup3 = new BandGroupViewModel(groupIndex: 3, childBandViewModels: Bands.Skip((BandGroupSize - 2) * 2).Take(BandGroupSize))));

            foreach(var bi in Bands)
                bi.Chosen += OnBandChosen;

            AddChildren(gain = new GainViewModel());
        }

        #region Public

        public ObservableCollection<BandViewModel> Bands => bandCollection;

        public BandGroupSelectorViewModel BandGroupSelector => bandGroupSelector;

        public BandGroupViewModel BandGroup1
        {
            get => bandGroup1;
            private set => bandGroup1 = value;
        }

        public BandGroupViewModel BandGroup2
        {
            get => bandGroup2;
            private set => bandGroup2 = value;
        }

        public BandGroupViewModel BandGroup3
        {
            get => bandGroup3;
            private set => bandGroup3 = value;
        }

        public GainViewModel Gain => gain;

        public virtual void LoadInScope(AssignerScope assignerScope) => LoadAllScopedChildren(assignerScope);

        #endregion

        #region Private

        private void OnBandChosen(object sender, EventArgs e) => BandGroupSelector.SelectGroupContainingBandNumber((sender as BandViewModel).Number);

        #endregion
    }
}
