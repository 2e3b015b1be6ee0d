/*
 * Assembles a theta panner from optional groups of five selectable real-control data objects and
 * five labels, plus a 3D graph that is always present. The graph receives only the height and
 * bottom-top controls given to this constructor and creates its own angle, spread, width and
 * rear-width controls. LoadInScope extends the scope by "ThetaPanner.", loads the scoped children
 * into it, then builds whichever groups were requested under fixed names.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner.ThetaPan
{
    public class ThetaPanViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region FieldsAndAutoProperties

        /// <summary>
        /// Both flags fix at construction which groups exist; when a flag is false, its fields and
        /// properties stay null and LoadInScope skips that group.
        /// </summary>
        private readonly bool m_createSelectableVms;
        private readonly bool m_createLabelVms;

        private readonly SelectableRealAssignerControlData m_angle;

        private readonly SelectableRealAssignerControlData m_spread;

        private readonly SelectableRealAssignerControlData m_width;

        private readonly SelectableRealAssignerControlData m_height;

        private readonly SelectableRealAssignerControlData m_bottomTop;

        private readonly LabelDisplayViewModel m_angleLabel;
        private readonly LabelDisplayViewModel m_spreadLabel;
        private readonly LabelDisplayViewModel m_widthLabel;
        private readonly LabelDisplayViewModel m_heightLabel;
        private readonly LabelDisplayViewModel m_bottomTopLabel;

        private readonly ThetaPan3DGraphViewModel m_graph;

        #endregion FieldsAndAutoProperties

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public ThetaPanViewModel(bool createSelectableVms, bool createLabelVms,
                                 RealAssignerControlViewModel graphHeight = null,
                                 RealAssignerControlViewModel graphBottomTop = null)
        {
            m_createSelectableVms = createSelectableVms;
            m_createLabelVms = createLabelVms;

            // All five selectable data objects are created together, so they are either all
            // present or all null.
            if (m_createSelectableVms)
            {
                AddChildren(m_angle = new SelectableRealAssignerControlData(),
                            m_spread = new SelectableRealAssignerControlData(),
                            m_width = new SelectableRealAssignerControlData(),
                            m_height = new SelectableRealAssignerControlData(),
                            m_bottomTop = new SelectableRealAssignerControlData());
            }

            if (m_createLabelVms)
            {
                AddChildren(m_angleLabel = new LabelDisplayViewModel(),
                            m_spreadLabel = new LabelDisplayViewModel(),
                            m_widthLabel = new LabelDisplayViewModel(),
                            m_heightLabel = new LabelDisplayViewModel(),
                            m_bottomTopLabel = new LabelDisplayViewModel());
            }

            // The prefix "Graph." makes the graph's LoadInScope extend its scope by that prefix. A
            // null height or bottom-top argument makes the graph create and own that control.
            AddChildren(m_graph =
                        new ThetaPan3DGraphViewModel(graphHeight, graphBottomTop, ctrlPrefix: "Graph."));
        }

        #endregion Constructors

        #region PropertiesAndIndexers

        public SelectableRealAssignerControlData Angle
        {
            get { return m_angle; }
        }

        public SelectableRealAssignerControlData Spread
        {
            get { return m_spread; }
        }

        public SelectableRealAssignerControlData Width
        {
            get { return m_width; }
        }

        public SelectableRealAssignerControlData Height
        {
            get { return m_height; }
        }

        public SelectableRealAssignerControlData BottomTop
        {
            get { return m_bottomTop; }
        }

        public LabelDisplayViewModel AngleLabel
        {
            get { return m_angleLabel; }
        }

        public LabelDisplayViewModel SpreadLabel
        {
            get { return m_spreadLabel; }
        }

        public LabelDisplayViewModel WidthLabel
        {
            get { return m_widthLabel; }
        }

        public LabelDisplayViewModel HeightLabel
        {
            get { return m_heightLabel; }
        }

        public LabelDisplayViewModel BottomTopLabel
        {
            get { return m_bottomTopLabel; }
        }

        public ThetaPan3DGraphViewModel Graph
        {
            get { return m_graph; }
        }

        #endregion PropertiesAndIndexers

        /// <summary>
        /// One prefixed scope is shared by the children load and both build calls; children are
        /// loaded before the groups are built.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            AssignerScope assignerScopeWithPrefix =
                assignerScope.Extend("ThetaPanner.");

            LoadAllScopedChildren(assignerScopeWithPrefix);

            if (m_createSelectableVms)
            {
                // Maps each control to its name within the prefixed scope; the keys are five
                // distinct instances, so no key is repeated.
                assignerScopeWithPrefix.
                    BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                   {
                       { Angle, "Angle" },
                       { Spread, "Spread" },
                       { Width, "Width" },
                       { Height, "Height" },
                       { BottomTop, "BottomTop" },
                   });
            }
            if (m_createLabelVms)
            {
                // The label names carry a Label suffix, so they differ from the names of the
                // selectable controls for the same quantity.
                assignerScopeWithPrefix.
                    BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                   {
                       { AngleLabel, "AngleLabel" },
                       { SpreadLabel, "SpreadLabel" },
                       { WidthLabel, "WidthLabel" },
                       { HeightLabel, "HeightLabel" },
                       { BottomTopLabel, "BottomTopLabel" },
                   });
            }
        }
    }
}
