/*
 * Base for the small lettered indicator boxes. The Border draws its background and corners, and
 * then the letter from IndicatorStr is drawn over it in m_currentForegroundBrush, which subclasses
 * set.
 */
using System.Windows.Media;
using System.Windows.Controls;
using PRIRORA.GUIUtils.Text;

namespace PRIRORA.OverviewScreen.Shared.Controls
{
    public abstract class AutomixRemoteBorderElement : Border
    {
        private FormattedText m_formattedText;

        protected Brush m_currentForegroundBrush;

        public double IndicatorTextFontSize { get; set; }

        public Brush InactiveBackgroundBrush { get; set; }

        public Brush InactiveForegroundBrush { get; set; }

        protected abstract string IndicatorStr { get; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            DrawCurrentFormattedText(drawingContext);
        }

        private void DrawCurrentFormattedText(DrawingContext drawingContext)
        {
            // The text object is built from the letter only on the first render. Later renders
            // update just its font size and brush, so a changed IndicatorStr would not be picked
            // up.
            if (m_formattedText == null)
            {
                m_formattedText = FormattedTextUtils.MakeFormattedTextWithDefaults(this, IndicatorStr, m_currentForegroundBrush, IndicatorTextFontSize);
            }
            else
            {
                m_formattedText.SetFontSize(IndicatorTextFontSize);
            }
            
            m_formattedText.SetForegroundBrush(m_currentForegroundBrush);
            
            var centerX = RenderSize.Width / 2.0;
            // Vertical offset centres the text's height in the box: a 9-high box with 5-high text
            // starts it at y = 2.
            var centerY = (RenderSize.Height - m_formattedText.Height) / 2.0;
            drawingContext.DrawText(m_formattedText, new System.Windows.Point(centerX, centerY));
        }
    }
}
