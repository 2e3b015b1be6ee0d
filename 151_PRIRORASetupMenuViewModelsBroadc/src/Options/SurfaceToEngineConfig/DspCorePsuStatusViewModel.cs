using System;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig
{
    /// <summary>
    /// This represents the combination of the DSP and PSU (Main or Backup) Rank.
    /// </summary>
    public class DspCorePsuStatusViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private RedundancyRank m_dspRank;
        private RedundancyRank m_psuRank;
        private LedAssignerControlViewModel m_status;

        /// <summary>
        /// The two ranks set the control name and are never changed after construction.
        /// </summary>
        public DspCorePsuStatusViewModel(RedundancyRank dspRank, RedundancyRank psuRank)
        {
            DspRank = dspRank;
            PsuRank = psuRank;

            AddChildren(
                Status = new LedAssignerControlViewModel());
        }

        public RedundancyRank DspRank
        {
            get => m_dspRank;
            private set => m_dspRank = value;
        }

        public RedundancyRank PsuRank
        {
            get => m_psuRank;
            private set => m_psuRank = value;
        }

        public LedAssignerControlViewModel Status
        {
            get => m_status;
            private set => m_status = value;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);

            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>{
                    {Status, GetControlName()}});
        }

        /// <summary>
        /// The name is built from the enum names. For example, a Main DSP with a Backup PSU gives
        /// "MainDspBackupPsuCtrl". Renaming an enum member changes the control name.
        /// </summary>
        public string GetControlName()
        {
            return Enum.GetName(typeof(RedundancyRank), DspRank) + "Dsp" + 
                   Enum.GetName(typeof(RedundancyRank), PsuRank) + "PsuCtrl";
        }
    }
}
