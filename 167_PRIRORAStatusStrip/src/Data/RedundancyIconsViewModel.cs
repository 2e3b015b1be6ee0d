using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.StatusStrip.Data
{
    /// <summary>
    /// The status bar icons of one DSP engine of a redundant pair: connected, configured, has errors and active. Each
    /// is bound to the engine's control in BroadcastStatusStripGroups' StatusStripDspRedundancyControls, which names
    /// them by the rank's engine number.
    /// </summary>
    public class RedundancyIconsViewModel : ContainerViewModel
    {
        private readonly RedundancyRank m_rank;
        private readonly LedAssignerControlViewModel m_connected;
        private readonly LedAssignerControlViewModel m_configured;
        private readonly LedAssignerControlViewModel m_hasErrors;
        private readonly LedAssignerControlViewModel m_active;

        public RedundancyIconsViewModel(RedundancyRank rank)
        {
            m_rank = rank;
            AddChildren(new UIFramework.ViewModel[]
            {
                m_connected = new LedAssignerControlViewModel(),
                m_configured = new LedAssignerControlViewModel(),
                m_hasErrors = new LedAssignerControlViewModel(),
                m_active = new LedAssignerControlViewModel()
            });
        }

        public LedAssignerControlViewModel Connected => m_connected;
        public LedAssignerControlViewModel Configured => m_configured;
        public LedAssignerControlViewModel HasErrors => m_hasErrors;
        public LedAssignerControlViewModel Active => m_active;

        /// <summary>
        /// Builds the four controls in the scope given (the overview's root, 132, gives the status bar's).
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            string engine = "Engine" + m_rank.GetDspEngineNumberFromRank();
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Connected, engine + "ConnectedStatusCtrl" },
                { Configured, engine + "ConfiguredStatusCtrl" },
                { HasErrors, engine + "HasErrorsStatusCtrl" },
                { Active, engine + "ActiveStatusCtrl" }
            });
        }

        /// <summary>
        /// Builds the four controls under the regularity of the status bar's control group.
        /// </summary>
        public override void Load()
        {
            base.Load();
            string engine = "Engine" + m_rank.GetDspEngineNumberFromRank();
            new AssignerScope { Regularity = AssignerRegularity.Continuous, Regular = 0 }.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Connected, engine + "ConnectedStatusCtrl" },
                { Configured, engine + "ConfiguredStatusCtrl" },
                { HasErrors, engine + "HasErrorsStatusCtrl" },
                { Active, engine + "ActiveStatusCtrl" }
            });
        }
    }
}
