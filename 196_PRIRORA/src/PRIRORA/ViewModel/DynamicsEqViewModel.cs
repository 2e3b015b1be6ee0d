/*
 * Holds high-pass and low-pass EQ graph displays with their filter-frequency controls, and keeps
 * one shared MultiEQGraphCalc up to date from them. Whenever a graph raises EQGraphParamsChanged,
 * its handler copies that graph's parameters into a fixed calculator slot: 0 for the high-pass
 * graph and 1 for the low-pass graph. LoadInScope loads the children and then binds the four
 * controls under an "EQ." scope.
 */
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class DynamicsEqViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The plot spans 20 Hz to 20 kHz; these bounds are public, so other code can rely on the
        /// same range.
        /// </summary>
        public const double MinPlotFreq = 20.0;
        public const double MaxPlotFreq = 20000.0;
        private const int GraphHeightPixels = 218;
        /// <summary>
        /// The two graph slots correspond to the indices 0 and 1 that the two handlers pass to
        /// GraphCalc.Update.
        /// </summary>
        private const int NumberOfGraphs = 2;

        private EQGraphViewModel _hPFGraphDisplay = new EQGraphViewModel();
        private EQGraphViewModel _lPFGraphDisplay = new EQGraphViewModel();
        private SelectableRealAssignerControlData _hPFilterFreq = new SelectableRealAssignerControlData();
        private SelectableRealAssignerControlData _lPFilterFreq = new SelectableRealAssignerControlData();
        private MultiEQGraphCalc _graphCalc;

        public DynamicsEqViewModel()
        {
            // The calculator is created before the handlers subscribe, so the first params event
            // already finds GraphCalc set.
            GraphCalc = new MultiEQGraphCalc(MinPlotFreq, MaxPlotFreq, GraphHeightPixels, NumberOfGraphs, true, false, 180.0);
            AddChildren(HPFGraphDisplay, LPFGraphDisplay, HPFilterFreq, LPFilterFreq);
            HPFGraphDisplay.EQGraphParamsChanged += DoHPFParamsChanged;
            LPFGraphDisplay.EQGraphParamsChanged += DoLPFParamsChanged;
        }

        public EQGraphViewModel HPFGraphDisplay { get => _hPFGraphDisplay; private set => _hPFGraphDisplay = value; }
        public EQGraphViewModel LPFGraphDisplay { get => _lPFGraphDisplay; private set => _lPFGraphDisplay = value; }
        public SelectableRealAssignerControlData HPFilterFreq { get => _hPFilterFreq; private set => _hPFilterFreq = value; }
        public SelectableRealAssignerControlData LPFilterFreq { get => _lPFilterFreq; private set => _lPFilterFreq = value; }
        public MultiEQGraphCalc GraphCalc { get => _graphCalc; private set => _graphCalc = value; }

        private void DoHPFParamsChanged(object sender, System.EventArgs e)
        {
            // Null parameters are skipped, so slot 0 keeps whatever curve it last held.
            if (HPFGraphDisplay.EQGraphParams != null)
            {
                GraphCalc.Update(0, HPFGraphDisplay.EQGraphParams);
            }
        }

        private void DoLPFParamsChanged(object sender, System.EventArgs e)
        {
            if (LPFGraphDisplay.EQGraphParams != null)
            {
                // Slot 1 belongs to the low-pass graph; any index passed here must stay below
                // NumberOfGraphs.
                GraphCalc.Update(1, LPFGraphDisplay.EQGraphParams);
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var s = assignerScope.Extend("EQ."))
            {
                // The children are loaded in the same "EQ." scope before the four controls are
                // bound by name.
                LoadAllScopedChildren(s);

                s.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {HPFGraphDisplay, "HPFGraphDisplay"},
                    {LPFGraphDisplay, "LPFGraphDisplay"},
                    {HPFilterFreq, "HPFilterFreq"},
                    {LPFilterFreq, "LPFilterFreq"}
                });
            }
        }
    }
}
