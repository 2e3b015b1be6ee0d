/*
 * Extends the 2D pan graph with height and bottom-top controls whose upper limits constrain each
 * other. A valid height lowers the bottom-top maximum, and a valid bottom-top lowers the height
 * maximum. Each maximum is recomputed whenever the other control's input value or output validity
 * changes. Controls passed in are shared and left to the caller to build. Missing ones are
 * created, added as children and built in LoadInScope under the inherited control prefix. The
 * computed maxima feed the range-ratio properties, and starting or stopping input processing
 * extends the base sequence to the two extra controls.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.ThetaPan
{
    public class ThetaPan3DGraphViewModel : ThetaPanGraphViewModel
    {
        private readonly RealAssignerControlViewModel m_panHeight;
        /// <summary>
        /// True only when the constructor created the height control, so LoadInScope must build it;
        /// a control passed in is left for its supplier to build.
        /// </summary>
        private readonly bool m_ownsPanHeight;

        private readonly RealAssignerControlViewModel m_panBottomTop;
        private readonly bool m_ownsPanBottomTop;

        #region FieldsAndAutoProperties

        /// <summary>
        /// Both graph controls share a minimum of 0; each range constant below is divided by the
        /// current span to give that control's range ratio.
        /// </summary>
        private const double CtrlMin = 0;
        private const double BottomTopCtrlRange = 10;
        private const double HeightCtrlRange = 10;

        private double m_panBottomTopCtrlMax;

        private double m_panHeightCtrlMax;

        #endregion FieldsAndAutoProperties

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public ThetaPan3DGraphViewModel(RealAssignerControlViewModel panHeight = null,
                                        RealAssignerControlViewModel panBottomTop = null,
                                        RealAssignerControlViewModel panAngle = null,
                                        RealAssignerControlViewModel panSpread = null,
                                        RealAssignerControlViewModel panWidth = null,
                                        LedAssignerControlViewModel hasRearPanWidth = null,
                                        string ctrlPrefix = "")
            : base(panAngle, panSpread, panWidth, hasRearPanWidth, ctrlPrefix)
        {
            // The base constructor has already run at this point, so the angle, spread and width
            // controls and the sources exist before these two are created.
            if (panHeight == null)
            {
                AddChildren(panHeight = new RealAssignerControlViewModel());
                m_ownsPanHeight = true;
            }
            if (panBottomTop == null)
            {
                AddChildren(panBottomTop = new RealAssignerControlViewModel());
                m_ownsPanBottomTop = true;
            }

            m_panHeight = panHeight;
            m_panBottomTop = panBottomTop;

            // Changes on each control recompute the other control's maximum, which is how height
            // and bottom-top limit one another.
            PanHeight.OutputValidityChanged += UpdatePanBottomTopCtrlMax;
            PanHeight.Value.InputValueChanged += UpdatePanBottomTopCtrlMax;

            PanBottomTop.OutputValidityChanged += UpdatePanHeightCtrlMax;
            PanBottomTop.Value.InputValueChanged += UpdatePanHeightCtrlMax;

            // No event has fired yet, so both maxima are set here from the controls' current
            // state.
            UpdatePanBottomTopCtrlMax();
            UpdatePanHeightCtrlMax();
        }

        #endregion Constructors

        #region PropertiesAndIndexers

        public RealAssignerControlViewModel PanHeight
        {
            get { return m_panHeight; }
        }
        public RealAssignerControlViewModel PanBottomTop
        {
            get { return m_panBottomTop; }
        }

        public double PanBottomTopCtrlMin
        {
            get { return CtrlMin; }
        }

        public double PanBottomTopCtrlMax
        {
            get { return m_panBottomTopCtrlMax; }
            set
            {
                // Equals suppresses redundant notifications; the ratio is announced as well
                // because it is derived from this maximum.
                if (!m_panBottomTopCtrlMax.Equals(value))
                {
                    m_panBottomTopCtrlMax = value;

                    OnPropertyChanged("PanBottomTopCtrlMax");
                    OnPropertyChanged("PanBottomTopCtrlRangeRatio");
                }
            }
        }

        public double PanBottomTopCtrlRangeRatio
        {
            // Divides 10 by the span: a maximum of 7 gives 10 / 7 ≈ 1.43. A span at or below 0.1,
            // such as a maximum of 0, is floored to 0.1, so the ratio tops out at 100 and never
            // divides by zero or a negative span.
            get { return BottomTopCtrlRange / Math.Max(0.1, PanBottomTopCtrlMax - PanBottomTopCtrlMin); }
        }

        public double PanHeightCtrlMin
        {
            get { return CtrlMin; }
        }

        public double PanHeightCtrlMax
        {
            get { return m_panHeightCtrlMax; }
            set
            {
                if (!m_panHeightCtrlMax.Equals(value))
                {
                    m_panHeightCtrlMax = value;

                    OnPropertyChanged("PanHeightCtrlMax");
                    OnPropertyChanged("PanHeightCtrlRangeRatio");
                }
            }
        }

        public double PanHeightCtrlRangeRatio
        {
            get { return HeightCtrlRange / Math.Max(0.1, PanHeightCtrlMax - PanHeightCtrlMin); }
        }

        #endregion PropertiesAndIndexers

        #region Methods

        /// <summary>
        /// An invalid height imposes no limit and leaves the full 10. Otherwise the height input is
        /// scaled by 1/100, so an input of 30 gives 0.3 and a maximum of 10 - 3 = 7.
        /// </summary>
        private void UpdatePanBottomTopCtrlMax(object sender = null, EventArgs e = null)
        {
            if (PanHeight.OutputValid != OutputValidity.Valid)
            {
                PanBottomTopCtrlMax = 10.0;
            }
            else
            {
                double heightNormalised = PanHeight.Value.InputValue / 100.0;
                PanBottomTopCtrlMax = 10 - (heightNormalised * 10);
            }
        }

        /// <summary>
        /// An invalid bottom-top restores the full 10. Otherwise the bottom-top input is used
        /// unscaled, so 0.4 gives a maximum of 10 - 4 = 6.
        /// </summary>
        private void UpdatePanHeightCtrlMax(object sender = null, EventArgs e = null)
        {
            if (PanBottomTop.OutputValid != OutputValidity.Valid)
            {
                PanHeightCtrlMax = 10.0;
            }
            else
            {
                double bottomTopNormalised = (PanBottomTop.Value.InputValue - 0.0) / 1;
                PanHeightCtrlMax = 10.0 - (bottomTopNormalised * 10);
            }
        }

        /// <summary>
        /// Runs the base start first, then starts height and bottom-top; the height self-assignment
        /// re-applies its value once processing has begun.
        /// </summary>
        protected override void StartProcessingInput()
        {
            base.StartProcessingInput();
            PanHeight.Value.StartProcessingInput();
            // we want to override any min/maxs
            PanHeight.Value.Value = PanHeight.Value.Value;
            PanBottomTop.Value.StartProcessingInput();
        }

        protected override void StopProcessingInput()
        {
            base.StopProcessingInput();
            PanHeight.Value.StopProcessingInput();
            PanBottomTop.Value.StopProcessingInput();
        }

        /// <summary>
        /// The base call builds the owned angle, spread, width and rear-width controls; this adds
        /// the owned height and bottom-top controls under the same prefixed scope.
        /// </summary>
        public override void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadInScope(assignerScope);

            AssignerScope assignerScopeWithPrefix =
                assignerScope.Extend(m_ctrlPrefix);

            if (m_ownsPanHeight)
            {
                assignerScopeWithPrefix.
                    BuildAssignerControl(PanHeight, "Height");
            }
            if (m_ownsPanBottomTop)
            {
                assignerScopeWithPrefix.
                    BuildAssignerControl(PanBottomTop, "BottomTop");
            }
        }

        #endregion Methods
    }
}
