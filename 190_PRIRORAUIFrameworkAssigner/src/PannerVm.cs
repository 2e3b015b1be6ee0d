/*
 * Builds a panner view model: a container of assigner controls for pan position, width,
 * divergence, LFE and selection, plus three two-axis pan graphs that share the graph controls. The
 * constructor creates every control and registers it through AddChildren. A shortcuts child tied
 * to LeftRight is added only when the panner is not per-strip. LoadInScope runs after
 * construction: it loads the shortcuts child first, then has the scope build each named control,
 * and disposes the scope on return.
 */
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    public class PannerVm : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Set once in the constructor; true leaves PanShortcuts null, which LoadInScope then
        /// skips.
        /// </summary>
        protected readonly bool m_perStrip;

        public PannerVm(bool perStrip = false)
        {
            m_perStrip = perStrip;

            AddChildren(
                ResetPan = new LedSwitchAssignerControlViewModel(),
                LeftRight = new SelectableRealAssignerControlData(),
                Width = new SelectableRealAssignerControlData(),
                Divergence = new SelectableRealAssignerControlData(),
                FrontRear = new SelectableRealAssignerControlData(),
                Depth = new SelectableRealAssignerControlData(),
                FrontRearDivergence = new SelectableRealAssignerControlData(),
                LfeGain = new SelectableRealAssignerControlData(),
                BottomTop = new SelectableRealAssignerControlData(),
                Height = new SelectableRealAssignerControlData(),
                FeedLfeOnly = new LedSwitchAssignerControlViewModel(),
                GraphLeftRight = new RealAssignerControlViewModel(),
                GraphWidth = new RealAssignerControlViewModel(),
                GraphFrontRear = new RealAssignerControlViewModel(),
                GraphDepth = new RealAssignerControlViewModel(),
                GraphBottomTop = new RealAssignerControlViewModel(),
                GraphHeight = new RealAssignerControlViewModel(),
                Select = new LedSwitchAssignerControlViewModel()
                );

            if (!m_perStrip)
            {
                // The shortcuts child is given the LeftRight instance created above.
                AddChildren(PanShortcuts = new PanShortcutsViewModel(LeftRight));
            }

            // Each graph pairs two axes, each given as a position control with its Width, Depth or
            // Height control: XY uses left-right and front-rear, XZ left-right and bottom-top, YZ
            // front-rear and bottom-top, so every graph control is shared by two graphs.
            XyPanGraphVm = new PanGraphViewModel(GraphLeftRight, GraphWidth, GraphFrontRear, GraphDepth);
            XzPanGraphVm = new PanGraphViewModel(GraphLeftRight, GraphWidth, GraphBottomTop, GraphHeight);
            YzPanGraphVm = new PanGraphViewModel(GraphFrontRear, GraphDepth, GraphBottomTop, GraphHeight);

            // Select starts with its LED lit on every new panner.
            Select.BoolLedState = true;
        }


        /// <summary>
        /// Every property is assigned only in the constructor; the private setters stop callers
        /// from swapping a control after it is registered as a child and passed to the graphs.
        /// </summary>
        public LedSwitchAssignerControlViewModel ResetPan { get; private set; }
        public SelectableRealAssignerControlData LeftRight { get; private set; }
        public SelectableRealAssignerControlData Width { get; private set; }
        public SelectableRealAssignerControlData Divergence { get; private set; }
        public SelectableRealAssignerControlData FrontRear { get; private set; }
        public SelectableRealAssignerControlData Depth { get; private set; }
        public SelectableRealAssignerControlData FrontRearDivergence { get; private set; }
        public SelectableRealAssignerControlData LfeGain { get; private set; }
        public SelectableRealAssignerControlData BottomTop { get; private set; }
        public SelectableRealAssignerControlData Height { get; private set; }
        public LedSwitchAssignerControlViewModel FeedLfeOnly { get; private set; }
        public RealAssignerControlViewModel GraphLeftRight { get; private set; }
        public RealAssignerControlViewModel GraphWidth { get; private set; }
        public RealAssignerControlViewModel GraphFrontRear { get; private set; }
        public RealAssignerControlViewModel GraphDepth { get; private set; }
        public RealAssignerControlViewModel GraphBottomTop { get; private set; }
        public RealAssignerControlViewModel GraphHeight { get; private set; }
        public PanGraphViewModel XyPanGraphVm { get; private set; }
        public PanGraphViewModel XzPanGraphVm { get; private set; }
        public PanGraphViewModel YzPanGraphVm { get; private set; }
        public LedSwitchAssignerControlViewModel Select { get; private set; }

        public PanShortcutsViewModel PanShortcuts { get; private set; }

        
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            // The using block disposes the passed scope when loading ends, so the caller must not
            // use that scope afterwards.
            using(assignerScope)
            {
                // Null on a per-strip panner, so the call is skipped there; otherwise the
                // shortcuts load into the same scope before the controls below are built.
                PanShortcuts?.LoadInScope(assignerScope);
                // Keys are the control instances and values are the names the scope builds them
                // under; each key is a distinct object, so no duplicate key is added, and a
                // control left out of this map is not built by this call.
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    {ResetPan, "ResetPan" },
                    {LeftRight, "LeftRight" },
                    {Width, "Width" },
                    {Divergence, "Divergence" },
                    {FrontRear, "FrontRear" },
                    {Depth, "Depth" },
                    {FrontRearDivergence, "FrontRearDivergence" },
                    {LfeGain, "LfeGain" },
                    {BottomTop, "BottomTop" },
                    {Height, "Height" },
                    {FeedLfeOnly, "FeedLfeOnly" },
                    {GraphLeftRight, "GraphLeftRight" },
                    {GraphWidth, "GraphWidth" },
                    {GraphFrontRear, "GraphFrontRear" },
                    {GraphDepth, "GraphDepth" },
                    {GraphBottomTop, "GraphBottomTop" },
                    {GraphHeight, "GraphHeight" }
                });
            }
        }
    }
}
