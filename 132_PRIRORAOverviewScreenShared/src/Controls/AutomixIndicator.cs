/*
 * Shows a small box labelled "A" whose fill and text colour follow an Automix LED switch view
 * model. AddAutomixViewModel attaches the view model once and subscribes to its LED-state and
 * colour events, and each event recomputes the foreground brush and Background. The ZoomMode
 * dependency property switches between a standard and a zoomed set of margin, size, font size and
 * corner radius, then invalidates layout and rendering. Text drawing is inherited from
 * AutomixRemoteBorderElement.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.OverviewScreen.Shared.Controls
{
    /// <summary>
    /// Indicates the current state of an Automix's LED switch's view model.
    /// </summary>
    public class AutomixIndicator : AutomixRemoteBorderElement
    {
        private LedSwitchAssignerControlViewModel m_automixVm;

        private const double m_automixIndicatorHeight = 9;
        private const double m_automixIndicatorZoomModeHeight = 18;

        private const double m_automixIndicatorWidth = 11;
        private const double m_automixIndicatorZoomModeWidth = 22;

        private const double m_indicatorTextFontSize = 8;
        private const double m_indicatorTextZoomFontSize = 16;

        /// <summary>
        /// Left 2 plus width 11 puts the right edge at 13, where RemoteIndicator's standard margin
        /// starts; zoomed, 4 plus 22 meets its 26.
        /// </summary>
        private Thickness m_stdMargin = new Thickness(2, 101, 0, 0); 
        private Thickness m_zoomMargin = new Thickness(4, 211, 0, 0);

        /// <summary>
        /// Only the left corners are rounded; RemoteIndicator rounds only its right corners.
        /// </summary>
        private CornerRadius m_cornerRadius = new CornerRadius(2, 0, 0, 2);
        private CornerRadius m_zoomCornerRadius = new CornerRadius(4, 0, 0, 4);


        public AutomixIndicator()
        {
            Margin = m_stdMargin;
            Width = m_automixIndicatorWidth;
            Height = m_automixIndicatorHeight;
            IndicatorTextFontSize = m_indicatorTextFontSize;
            CornerRadius = m_cornerRadius;
        }

        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof(bool), typeof(AutomixIndicator), new PropertyMetadata(false,
                (o, args) => ((AutomixIndicator) o).OnZoomModeChanged()));

        protected override string IndicatorStr => "A";

        public bool ZoomMode
        {
            get { return (bool) GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        private void OnZoomModeChanged()
        {
            if (ZoomMode)
            {
                Margin = m_zoomMargin;
                Width = m_automixIndicatorZoomModeWidth;
                Height = m_automixIndicatorZoomModeHeight;
                IndicatorTextFontSize = m_indicatorTextZoomFontSize;
                CornerRadius = m_zoomCornerRadius;
            }
            else
            {
                Margin = m_stdMargin;
                Width = m_automixIndicatorWidth;
                Height = m_automixIndicatorHeight;
                IndicatorTextFontSize = m_indicatorTextFontSize;
                CornerRadius = m_cornerRadius;
            }
            
            // IndicatorTextFontSize is a plain property, so the explicit visual invalidation is
            // what gets the new font size applied on the next render.
            InvalidateArrange();
            InvalidateMeasure();
            InvalidateVisual();
        }

        public void AddAutomixViewModel(LedSwitchAssignerControlViewModel automixVm)
        {
            // A second view model is asserted against, since handlers on the first would stay
            // subscribed.
            PriroraAssert.Assert(m_automixVm == null);
            m_automixVm = automixVm;

            m_automixVm.BoolLedStateChanged += AutomixVmOnPropertyChanged;
            m_automixVm.MainColourChanged += AutomixVmOnPropertyChanged;

            // Runs the handler once so the colours match the view model's current state without
            // waiting for an event.
            AutomixVmOnPropertyChanged(this, EventArgs.Empty);
        }

        private void AutomixVmOnPropertyChanged(object sender, EventArgs eventArgs)
        {
            if (m_automixVm.BoolLedState)
            {
                m_currentForegroundBrush = GUIUtils.LedColourToLabelBrushConverter.ConvertToLabelBrush(m_automixVm.MainColour);
                Background = GUIUtils.LedColourToFillBrushConverter.ConvertToSolidBrush(m_automixVm.MainColour);
            }
            else
            {
                // With no inactive brushes set, falls back to cyan text on a yellow fill.
                m_currentForegroundBrush = InactiveForegroundBrush ?? Brushes.Cyan;
                Background = InactiveBackgroundBrush ?? Brushes.Yellow;
            }
        }
    }
}
