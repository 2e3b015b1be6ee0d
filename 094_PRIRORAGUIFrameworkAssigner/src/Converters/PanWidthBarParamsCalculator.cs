/*
 * Turns a pan control and an optional width control into normalised values for drawing a pan bar:
 * pan position from 0 to 1, width as a fraction of half the travel, whether width is inverted,
 * whether pan sits at centre, and overall validity. SetViewModels wires the change events of both
 * view models to one handler, and each event triggers a full recalculation from the current
 * control positions. A recalculation stores its results and raises ParamsChanged only when
 * something differs from the stored values by more than a small tolerance.
 */
using System;
using System.Windows.Controls;

using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;


namespace PRIRORA.GUIFramework.Assigner.Converters
{
    public class PanWidthBarParamsCalculator
    {
        /// <summary>
        /// Raised only after a recalculation changes at least one public property; the new values
        /// are already stored when handlers run.
        /// </summary>
        public event EventHandler ParamsChanged;

        private RealAssignerControlViewModel m_PanVm;
        private RealAssignerControlViewModel m_PanWidthVm;

        /// <summary>
        /// All six values are written together in NotifyIfChanged; with no pan view model, or an
        /// invalid pan output, they hold the defaults: pan 0.5, width 0, not inverted, width
        /// inactive, at centre.
        /// </summary>
        public OutputValidity OutputValid { get; private set; }
        public bool InvertedWidth { get; private set; }
        public bool WidthActive { get; private set; }
        public double PanPosition { get; private set; }
        public double WidthProportion { get; private set; }
        public bool PanIsAtCentre { get; private set; }

        private const double InputRange = 10.0;

        /// <summary>
        /// Full travel of ControlPosition, 10; pan position and width proportion are fractions of
        /// it, and its half, 5, is the centre.
        /// </summary>
        private static readonly double ControlRange = Math.Abs(InputRange);

        /// <summary>
        /// A double output must move by more than this before a change is stored and reported, so
        /// jitter below 0.005 raises no event.
        /// </summary>
        private const double ExitWidthHyst = 0.005;

        private const double CentreTolerance = 0.1;


        /// <summary>
        /// Moves the three change subscriptions from the previous pair of view models to the new
        /// pair, then recalculates at once so the properties match the new models; either argument
        /// may be null.
        /// </summary>
        public void SetViewModels(RealAssignerControlViewModel panVm, RealAssignerControlViewModel widthVm)
        {
            if (m_PanVm != null)
            {
                m_PanVm.OutputValidityChanged -= VmOnParamsChanged;
                m_PanVm.Value.ControlPositionChanged -= VmOnParamsChanged;
                m_PanVm.Value.ZeroPositionChanged -= VmOnParamsChanged;
            }
            if (m_PanWidthVm != null)
            {
                m_PanWidthVm.OutputValidityChanged -= VmOnParamsChanged;
                m_PanWidthVm.Value.ControlPositionChanged -= VmOnParamsChanged;
                m_PanWidthVm.Value.ZeroPositionChanged -= VmOnParamsChanged;
            }


            m_PanVm = panVm;
            m_PanWidthVm = widthVm;

            if (m_PanVm != null)
            {
                m_PanVm.OutputValidityChanged += VmOnParamsChanged;
                m_PanVm.Value.ControlPositionChanged += VmOnParamsChanged;
                m_PanVm.Value.ZeroPositionChanged += VmOnParamsChanged;
            }

            if (m_PanWidthVm != null)
            {
                m_PanWidthVm.OutputValidityChanged += VmOnParamsChanged;
                m_PanWidthVm.Value.ControlPositionChanged += VmOnParamsChanged;
                m_PanWidthVm.Value.ZeroPositionChanged += VmOnParamsChanged;
            }

            RecalculateProperties();
        }


        private void VmOnParamsChanged(object sender, EventArgs eventArgs)
        {
            RecalculateProperties();
        }


        private void RecalculateProperties()
        {
            var outputValid = OutputValidity.UnderDefined;
            var panPos = 0.5;
            var widthProp = 0.0;
            var inverted = false;
            var widthActive = false;
            var atCentre = true;

            if (m_PanVm != null)
            {
                outputValid = m_PanVm.OutputValid;
                if (outputValid == OutputValidity.Valid)
                {
                    panPos = CalculatePanPosition(m_PanVm.Value);
                    atCentre = CalculateAtCentre(m_PanVm.Value);
                    // Width only counts when the pan output is valid too; an invalid pan leaves
                    // the width defaults in place.
                    widthActive = m_PanWidthVm != null && m_PanWidthVm.OutputValid == OutputValidity.Valid;
                    if (widthActive)
                    {
                        // Width ControlPosition 2 gives |5 - 2| / 5 = 0.6 with InvertedWidth true;
                        // position 8 gives 0.6 not inverted.
                        widthProp = CalculateWidthProportion(m_PanWidthVm.Value);
                        inverted = CalculateInverted(m_PanWidthVm.Value);
                    }
                }
            }

            NotifyIfChanged(outputValid, widthActive, inverted, atCentre, panPos, widthProp);
        }

        private void NotifyIfChanged(OutputValidity outputValid, bool widthActive, bool inverted, bool atCentre, double panPos, double widthProp)
        {
            // Stored doubles change only when a new value passes the tolerance, so a run of small
            // steps is measured against the last stored value, not the previous input.
            if (outputValid == OutputValid && inverted == InvertedWidth && widthActive == WidthActive && atCentre == PanIsAtCentre
                && !NotEqual(panPos, PanPosition) && !NotEqual(widthProp, WidthProportion))
                return;


            OutputValid = outputValid;
            WidthActive = widthActive;
            InvertedWidth = inverted;
            PanIsAtCentre = atCentre;
            PanPosition = panPos;
            WidthProportion = widthProp;

            ParamsChanged?.Invoke(this, EventArgs.Empty);
        }

        private double CalculatePanPosition(RealValueViewModel vm)
        {
            // Clamped to 0..10 and then scaled: ControlPosition 7.5 gives 0.75, and 12 gives 1.0.
            var posValue = vm.ControlPosition;
            if (posValue < 0)
                posValue = 0;
            if (posValue > ControlRange)
                posValue = ControlRange;

            return posValue / ControlRange;
        }

        private double CalculateWidthProportion(RealValueViewModel vm)
        {
            var centrePos = ControlRange / 2.0;
            // Not clamped, so a position outside 0..10 yields a proportion above 1.
            return (Math.Abs(centrePos - vm.ControlPosition)) / centrePos;
        }

        private bool CalculateAtCentre(RealValueViewModel vm)
        {
            var centrePos = ControlRange / 2.0;
            // True within 0.1 either side of 5, so 4.95 counts as centre.
            return Math.Abs(vm.ControlPosition - centrePos) < CentreTolerance;
        }


        private bool CalculateInverted(RealValueViewModel vm)
        {
            return vm.ControlPosition < (Math.Abs(InputRange) / 2.0);
        }

        private static bool NotEqual(double v1, double v2)
        {
            return (Math.Abs(v1 - v2) > ExitWidthHyst);
        }
    }
}
