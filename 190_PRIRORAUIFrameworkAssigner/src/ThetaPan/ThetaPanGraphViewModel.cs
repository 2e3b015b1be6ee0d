/*
 * Turns pan angle, spread, width and a rear-width LED into angles for four graph sources and an
 * arc. Changes to those controls' inputs, to angle and width output validity, to the width display
 * mode and to the LED state all run UpdateSources. UpdateSources uses width mode when the width
 * output is valid, spread mode otherwise, and clears everything when the angle is invalid.
 * Controls may be supplied or created here, and only created ones are added as children and built
 * in LoadInScope under the control prefix. Two commands route to virtual start/stop methods that
 * derived graphs extend.
 */
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using System;
using System.Windows.Input;

namespace PRIRORA.UIFramework.Assigner.ThetaPan
{
    public class ThetaPanGraphViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region FieldsAndAutoProperties

        private readonly RealAssignerControlViewModel m_panAngle;
        /// <summary>
        /// Set only when the constructor created the control; LoadInScope builds a control only
        /// when its flag is set.
        /// </summary>
        private readonly bool m_ownsPanAngle;

        private readonly RealAssignerControlViewModel m_panSpread;
        private readonly bool m_ownsPanSpread;

        private readonly RealAssignerControlViewModel m_panWidth;
        private readonly bool m_ownsPanWidth;

        /// <summary>
        /// Protected so derived graphs can read it; its LED state decides whether the rear sources
        /// are placed in width mode.
        /// </summary>
        protected readonly LedAssignerControlViewModel m_hasRearPanWidth;
        private readonly bool m_ownsHasRearPanWidth;

        private readonly ThetaPanGraphSourceViewModel m_sourceL;
        private readonly ThetaPanGraphSourceViewModel m_sourceR;
        private readonly ThetaPanGraphSourceViewModel m_sourceLs;
        private readonly ThetaPanGraphSourceViewModel m_sourceRs;

        private readonly ThetaPanGraphSourceArcViewModel m_sourceArc;

        /// <summary>
        /// Prefix added to the scope in LoadInScope, empty by default.
        /// </summary>
        protected readonly string m_ctrlPrefix;

        private ICommand m_startProcessingInputCommand;
        private ICommand m_stopProcessingInputCommand;

        #endregion FieldsAndAutoProperties

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public ThetaPanGraphViewModel(RealAssignerControlViewModel panAngle = null,
                                      RealAssignerControlViewModel panSpread = null,
                                      RealAssignerControlViewModel panWidth = null,
                                      LedAssignerControlViewModel hasRearPanWidth = null,
                                      string ctrlPrefix = "")
            : base()
        {
            // Each null argument is replaced by a new control that is added as a child and marked
            // owned.
            if (panAngle == null)
            {
                AddChildren(panAngle = new RealAssignerControlViewModel());
                m_ownsPanAngle = true;
            }
            if (panSpread == null)
            {
                AddChildren(panSpread = new RealAssignerControlViewModel());
                m_ownsPanSpread = true;
            }
            if (panWidth == null)
            {
                AddChildren(panWidth = new RealAssignerControlViewModel());
                m_ownsPanWidth = true;
            }
            if (hasRearPanWidth == null)
            {
                AddChildren(hasRearPanWidth = new LedAssignerControlViewModel());
                m_ownsHasRearPanWidth = true;
            }

            m_panAngle = panAngle;
            m_panSpread = panSpread;
            m_panWidth = panWidth;
            m_hasRearPanWidth = hasRearPanWidth;

            m_ctrlPrefix = ctrlPrefix;

            // The sources and arc are always created here and are changed only by UpdateSources.
            m_sourceL = new ThetaPanGraphSourceViewModel();
            m_sourceR = new ThetaPanGraphSourceViewModel();
            m_sourceLs = new ThetaPanGraphSourceViewModel();
            m_sourceRs = new ThetaPanGraphSourceViewModel();

            m_sourceArc = new ThetaPanGraphSourceArcViewModel();

            CreateCommands();

            // Spread is watched only for input changes. Angle and width also re-run on validity
            // changes, and width re-runs on display-mode changes, because the mode decides whether
            // its value is read at all.
            PanAngle.Value.InputValueChanged += UpdateSources;
            PanAngle.OutputValidityChanged += UpdateSources;

            PanSpread.Value.InputValueChanged += UpdateSources;

            PanWidth.Value.InputValueChanged += UpdateSources;
            PanWidth.OutputValidityChanged += UpdateSources;
            PanWidth.DisplayAsChanged += UpdateSources;

            m_hasRearPanWidth.BoolStateChanged += UpdateSources;

            // The initial update makes the sources reflect the controls' state before any event
            // fires; derived constructors run after this.
            UpdateSources();
        }

        #endregion Constructors

        #region PropertiesAndIndexers

        public RealAssignerControlViewModel PanAngle
        {
            get { return m_panAngle; }
        }

        public RealAssignerControlViewModel PanSpread
        {
            get { return m_panSpread; }
        }

        public RealAssignerControlViewModel PanWidth
        {
            get { return m_panWidth; }
        }

        public ThetaPanGraphSourceViewModel SourceL
        {
            get { return m_sourceL; }
        }

        public ThetaPanGraphSourceViewModel SourceR
        {
            get { return m_sourceR; }
        }

        public ThetaPanGraphSourceViewModel SourceLs
        {
            get { return m_sourceLs; }
        }

        public ThetaPanGraphSourceViewModel SourceRs
        {
            get { return m_sourceRs; }
        }

        public ThetaPanGraphSourceArcViewModel SourceArc
        {
            get { return m_sourceArc; }
        }

        public ICommand StartProcessingInputCommand
        {
            get { return m_startProcessingInputCommand; }
            private set
            {
                m_startProcessingInputCommand = value;
            }
        }

        public ICommand StopProcessingInputCommand
        {
            get { return m_stopProcessingInputCommand; }
            private set
            {
                m_stopProcessingInputCommand = value;
            }
        }

        #endregion PropertiesAndIndexers

        #region Methods

        /// <summary>
        /// Both commands ignore their parameter and call the virtual methods, so derived overrides
        /// take effect when a view executes them.
        /// </summary>
        private void CreateCommands()
        {
            StartProcessingInputCommand = new SimpleCommand()
            {
                ExecuteDelegate = OnStartProcessingInput
            };

            StopProcessingInputCommand = new SimpleCommand()
            {
                ExecuteDelegate = OnStopProcessingInput
            };
        }

        /// <summary>
        /// Starts value input processing on the angle, spread and width controls; the rear-width
        /// LED is not involved.
        /// </summary>
        protected virtual void StartProcessingInput()
        {
            PanAngle.Value.StartProcessingInput();
            PanSpread.Value.StartProcessingInput();
            PanWidth.Value.StartProcessingInput();
        }

        protected virtual void StopProcessingInput()
        {
            PanAngle.Value.StopProcessingInput();
            PanSpread.Value.StopProcessingInput();
            PanWidth.Value.StopProcessingInput();
        }

        /// <summary>
        /// Limits an offset to -180..180 before the pan angle is added; with width 2, -135 × 2 =
        /// -270 becomes -180.
        /// </summary>
        private static double ClampAngle(double angle)
        {
            if (angle < -180.0) return -180.0;
            if (angle > 180.0) return 180.0;
            return angle;
        }

        private static double NormaliseAngle(double angle)
        {
            return angle;
        }

        /// <summary>
        /// Recomputes every source and the arc from the current control state; the optional
        /// arguments let it serve both as the handler for each subscribed event and as a direct
        /// call.
        /// </summary>
        private void UpdateSources(object sender = null, EventArgs e = null)
        {
            // Without a valid angle no source can be placed, so all angles are nulled, which makes
            // every source and the arc invalid.
            if (PanAngle.OutputValid != OutputValidity.Valid)
            {
                // not valid
                SourceL.Angle = null;
                SourceR.Angle = null;
                SourceLs.Angle = null;
                SourceRs.Angle = null;

                SourceArc.StartAngle = null;
                SourceArc.EndAngle = null;
                SourceArc.SoundfieldIsInverted = false;
                // clear everything and return
            }
            else
            {
                double angle = PanAngle.Value.InputValue;

                // A valid width selects width mode. The width is read as a fraction only when it
                // is displayed as a percentage; otherwise it is 0 and the sources collapse onto
                // the pan angle.
                if (PanWidth.OutputValid == OutputValidity.Valid)
                {
                    // width mode
                    double width = (PanWidth.DisplayAs == DisplayAs.Percent) ? PanWidth.Value.InputValue * 0.01 : 0.0;

                    // The front pair sits at ±45° scaled by width around the angle: angle 10 and
                    // width 50% give L = -12.5 and R = 32.5.
                    SourceL.Angle = NormaliseAngle(ClampAngle(-45.0 * width) + angle);
                    SourceR.Angle = NormaliseAngle(ClampAngle(45.0 * width) + angle);

                    // The rear pair at ±135° scaled by width is placed only while the LED is on;
                    // with the same inputs, Ls = -57.5 and Rs = 77.5.
                    if (m_hasRearPanWidth.BoolLedState)
                    {
                        SourceLs.Angle = NormaliseAngle(ClampAngle(-135.0 * width) + angle);
                        SourceRs.Angle = NormaliseAngle(ClampAngle(135.0 * width) + angle);
                    }
                    else
                    {
                        SourceLs.Angle = null;
                        SourceRs.Angle = null;
                    }


                    // negative width - by definition this is only true if surround control is present (although spread coud be 100%)
                    if (width < 0.0)
                    {
                        // A negative width mirrors the sources (width -100% puts L at angle + 45),
                        // so the arc runs from the right-hand ends to the left-hand ends and is
                        // marked inverted. Rear sources are used as ends whenever they are placed.
                        SourceArc.StartAngle = SourceRs.Angle ?? SourceR.Angle;
                        SourceArc.EndAngle = SourceLs.Angle ?? SourceL.Angle;
                        SourceArc.SoundfieldIsInverted = true;
                    }
                    else
                    {
                        // For zero or positive width, the arc runs from the outermost left source
                        // to the outermost right one, using the rear source when it is placed.
                        SourceArc.StartAngle = SourceLs.Angle ?? SourceL.Angle;
                        SourceArc.EndAngle = SourceRs.Angle ?? SourceR.Angle;
                        SourceArc.SoundfieldIsInverted = false;
                    }
                }
                else
                {
                    // spread mode
                    // 180 spread = 360 degrees
                    double halfspread = 0.5 * PanSpread.Value.InputValue;

                    // Spread mode places only the front pair, each half the spread from the angle:
                    // spread 90 at angle 0 gives L = -45 and R = 45. The rear pair is cleared and
                    // the arc spans L to R.
                    SourceL.Angle = (NormaliseAngle(angle - halfspread));
                    SourceR.Angle = (NormaliseAngle(angle + halfspread));
                    SourceLs.Angle = null;
                    SourceRs.Angle = null;

                    SourceArc.StartAngle = SourceL.Angle;
                    SourceArc.EndAngle = SourceR.Angle;
                    SourceArc.SoundfieldIsInverted = false;
                }
            }
        }

        /// <summary>
        /// Builds only the owned controls, each named within the scope extended by the control
        /// prefix; it is virtual so the 3D graph can add its own controls.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            AssignerScope assignerScopeWithPrefix =
                assignerScope.Extend(m_ctrlPrefix);

            if (m_ownsPanAngle)
            {
                assignerScopeWithPrefix.
                    BuildAssignerControl(PanAngle, "Angle");
            }

            if (m_ownsPanSpread)
            {
                assignerScopeWithPrefix.
                    BuildAssignerControl(PanSpread, "Spread");
            }
            if (m_ownsPanWidth)
            {
                assignerScopeWithPrefix.
                    BuildAssignerControl(PanWidth, "Width");
            }
            if (m_ownsHasRearPanWidth)
            {
                assignerScopeWithPrefix.
                    BuildAssignerControl(m_hasRearPanWidth, "HasRearPanWidth");
            }
        }

        private void OnStartProcessingInput(object parameter)
        {
            StartProcessingInput();
        }

        private void OnStopProcessingInput(object parameter)
        {
            StopProcessingInput();
        }

        #endregion Methods
    }
}
