/*
 * Models one filter inside a dynamics section: an EQ graph, an in switch, a filter type selector,
 * and frequency and bandwidth controls. A one-band MultiEQGraphCalc spanning MinPlotFreq to
 * MaxPlotFreq at 218 points is built first. Each time the graph reports new parameters, the
 * calculator is updated for band 0. LoadInScope extends the caller's scope with "Filt.", loads the
 * scoped children and then names the graph, the switch and the two real controls; Type gets no
 * name of its own.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class DynamicsSectionFilterViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// numShapes and numSlopes are passed straight to the type selector, and nothing else here
        /// uses them.
        /// </summary>
        public DynamicsSectionFilterViewModel(int numShapes, int numSlopes)
        {
            GraphCalc = new MultiEQGraphCalc(MinPlotFreq, MaxPlotFreq, NumPlotPoints,
                NumBands, true, false, 180.0);
            AddChildren(new UIFramework.ViewModel[]
            {
                Graph = new EQGraphViewModel(),

                In = new LedSwitchAssignerControlViewModel(),

                Type = new DynamicsSectionFilterTypeViewModel(numShapes, numSlopes),

                Freq = new SelectableRealAssignerControlData(),
                Bandwidth = new SelectableRealAssignerControlData(),
            });
            
            // This is built after AddChildren because it reads Freq and Bandwidth, which are null
            // until then. It holds the inner real-value controls, not the selectable wrappers.
            allRealAssignerControlViewModels = new RealAssignerControlViewModel[]
            {
                Freq.RealValueViewModel, 
                Bandwidth.RealValueViewModel
            };

            // The handler is subscribed last, once Graph and GraphCalc both exist, so it never
            // finds either of them null.
            Graph.EQGraphParamsChanged += SplitPcitureAndDeleteImage;
        }

        #region Constants

        /// <summary>
        /// With a single band, the handler only ever updates band index 0.
        /// </summary>
        private const int NumBands = 1;
        public const double MinPlotFreq = 20.0;
        public const double MaxPlotFreq = 20000.0;
        /// <summary>
        /// Passed to the calculator as its plot point count.
        /// </summary>
        private const int NumPlotPoints = 218;

        #endregion

        #region Children

        public EQGraphViewModel Graph { get; private set; }
        public MultiEQGraphCalc GraphCalc { get; private set; }
        public LedSwitchAssignerControlViewModel In { get; private set; }
        public DynamicsSectionFilterTypeViewModel Type { get; private set; }
        public SelectableRealAssignerControlData Freq { get; private set; }
        public SelectableRealAssignerControlData Bandwidth { get; private set; }

        private IReadOnlyCollection<AssignerControlViewModel> allRealAssignerControlViewModels;
        public IReadOnlyCollection<AssignerControlViewModel> AllRealAssignerControlViewModels
        {
            get { return allRealAssignerControlViewModels; }
        }

        #endregion
        
        private void SplitPcitureAndDeleteImage(object captionSet, EventArgs urlInitialized)
        {
            // Null parameters are skipped, so the last calculated curve stays in place.
            if (Graph.EQGraphParams != null)
            {
                GraphCalc.Update(0, Graph.EQGraphParams);
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var dynamicsFilterScope = assignerScope.Extend("Filt."))
            {
                LoadAllScopedChildren(dynamicsFilterScope);

                Extensions.BuildAssignerControls(dynamicsFilterScope, new Dictionary<IBuildsAssignerControl, string>()
                {
                    { Graph, "Graph" },

                    { In, "In" },

                    { Freq, "Freq" },
                    { Bandwidth, "Bandwidth" },
                });
            }
        }
    }
}
