/*
 * Builds the view model for the single FX loop receive port. It gives the MadiPortViewModel base
 * the FX loop regularity, fixes the port number at 1 and stores the DSP core redundancy rank. It
 * also adds a value-display child, which Load binds to the "ParamDisplay" assigner control after
 * the base has loaded.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.IO
{
    public class FXLoopViewModel : MadiPortViewModel
    {
        public FXLoopViewModel(RedundancyRank dspCoreRedundancyRank = RedundancyRank.Main)
            : base(AssignerRegularity.FXLoopRx, 1, 0)
        {
            PortNumber = 1;
            // The redundancy rank defaults to non-redundant when none is given.
            m_dspCoreRedundancyRank = dspCoreRedundancyRank;
            AddChildren(SelectedValueDisplayString = new ValueDisplayStringViewModel());
        }

        public override void Load()
        {
            base.Load();
            using (AssignerScope scope = BuildAssignerScope(""))
            {
                SelectedValueDisplayString.BuildAssignerControl(scope, "ParamDisplay");
            }
        }
    }
}
