/*
 * Shows a box labelled "R" that lights up when either of a channel strip's two remote fader
 * switches, afv and pa, is set to anything other than Off. AddViewModels attaches both enum view
 * models once and subscribes to their changes, and each change recomputes the foreground brush and
 * Background. The ZoomMode dependency property switches between standard and zoomed margin, size,
 * font size and corner radius, mirroring AutomixIndicator, and then invalidates layout and
 * rendering.
 */
using System;
using System.Windows;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.OverviewScreen.Shared.Controls
{
    /// <summary>
    /// Tracks both the afv and pa remote switches on a channel strip to
    /// show whether a remote is active.
    /// </summary>
    public class RemoteIndicator : AutomixRemoteBorderElement
    {
        private EnumAssignerControlViewModel<PathFaderType> m_afvFader;
        private EnumAssignerControlViewModel<PathFaderType> m_paFader;

        private const double m_remoteIndicatorHeight = 9;
        private const double m_remoteIndicatorZoomModeHeight = 18;

        private const double m_remoteIndicatorWidth = 11;
        private const double m_remoteIndicatorZoomModeWidth = 22;

        private const double m_indicatorTextFontSize = 8;
        private const double m_indicatorTextZoomFontSize = 16;

        /// <summary>
        /// A left margin of 13 starts the box where AutomixIndicator's standard box ends (2 plus
        /// 11); when zoomed, 26 matches 4 plus 22.
        /// </summary>
        private Thickness m_stdMargin = new Thickness(13, 101, 0, 0);
        private Thickness m_zoomMargin = new Thickness(26, 211, 0, 0);

        /// <summary>
        /// Only the right corners are rounded, the opposite of AutomixIndicator.
        /// </summary>
        private CornerRadius m_cornerRadius = new CornerRadius(0, 2, 2, 0);
        private CornerRadius m_zoomCornerRadius = new CornerRadius(0, 4, 4, 0);


        public RemoteIndicator()
        {
            Margin = m_stdMargin;
            Width = m_remoteIndicatorWidth;
            Height = m_remoteIndicatorHeight;
            IndicatorTextFontSize = m_indicatorTextFontSize;
            CornerRadius = m_cornerRadius;
        }

        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof(bool), typeof(RemoteIndicator), new PropertyMetadata(false,
                (o, args) => ((RemoteIndicator) o).OnZoomModeChanged()));

        protected override string IndicatorStr => "R";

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
                Width = m_remoteIndicatorZoomModeWidth;
                Height = m_remoteIndicatorZoomModeHeight;
                IndicatorTextFontSize = m_indicatorTextZoomFontSize;
                CornerRadius = m_zoomCornerRadius;
            }
            else
            {
                Margin = m_stdMargin;
                Width = m_remoteIndicatorWidth;
                Height = m_remoteIndicatorHeight;
                IndicatorTextFontSize = m_indicatorTextFontSize;
                CornerRadius = m_cornerRadius;
            }
            
            // The font size is a plain property, so the explicit visual invalidation is what gets
            // it applied on the next render.
            InvalidateArrange();
            InvalidateMeasure();
            InvalidateVisual();
        }

        public void AddViewModels(EnumAssignerControlViewModel<PathFaderType> afv, EnumAssignerControlViewModel<PathFaderType> pa)
        {
            PriroraAssert.Assert(m_afvFader == null && m_paFader == null);
            
            m_afvFader = afv;
            m_paFader = pa;
            
            // Colour comes from the afv view model alone, so its colour event is followed; the pa
            // view model is watched only for its value.
            m_afvFader.ValueChanged +=OnValueOrColourChanged;
            m_afvFader.MainColourChanged += OnValueOrColourChanged;
            m_paFader.ValueChanged += OnValueOrColourChanged;

            // This first call sets the colours from the current switch values without waiting for
            // an event.
            OnValueOrColourChanged(this, EventArgs.Empty);
        }

        private void OnValueOrColourChanged(object sender, EventArgs eventArgs)
        {
            // The box is inactive only when both switches are Off. For example, afv Off with pa on
            // still lights the box, using the afv colour.
            if (m_afvFader.Value == PathFaderType.Off && m_paFader.Value == PathFaderType.Off)
            {
                m_currentForegroundBrush = InactiveForegroundBrush;
                Background = InactiveBackgroundBrush;
            }
            else
            {
                m_currentForegroundBrush = GUIUtils.LedColourToLabelBrushConverter.ConvertToLabelBrush(m_afvFader.MainColour);
                Background = GUIUtils.LedColourToFillBrushConverter.ConvertToSolidBrush(m_afvFader.MainColour);
            }
        }
    }
}
