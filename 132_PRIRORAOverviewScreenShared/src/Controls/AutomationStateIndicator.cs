using System.Windows;
using System.Windows.Media;

using PRIRORA.DisplayUtils.DynamicAutomation;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.Text;

namespace PRIRORA.OverviewScreen.Shared.Controls
{
    /// <summary>
    /// Indicates the current state of `UiAutomationState` in a box.
    /// </summary>
    /// <remarks>
    /// This had an added complexity of WPF element positioning which meant it
    /// had to be a UIElement. Unfortunately this meant that it did not even support
    /// the FontSize DependencyProperty, so our hands were forced. Hence,
    /// <see cref="FontSize"/>, <see cref="BorderThickness"/>, and
    /// <see cref="CornerRadius"/> are *not* DependencyProperty'ies and will not
    /// support binding like other Dependency Properties.
    /// </remarks>
    public class AutomationStateIndicator : UIElement
    {
        public static readonly DependencyProperty AutoStateProperty =
            DependencyProperty.Register(nameof(AutoState), typeof(UiAutomationState), typeof(AutomationStateIndicator),
                new PropertyMetadata(default(UiAutomationState), AutoStatePropertyChangedCallback));

        /// <summary>
        /// The font size used to render the internal `FormattedText`.
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// Thickness of the border drawn.
        /// </summary>
        public double BorderThickness { get; set; }

        /// <summary>
        /// Corner radius of the border drawn.
        /// </summary>
        public double CornerRadius { get; set; }

        /// <summary>
        /// Automation state to display.
        /// </summary>
        public UiAutomationState AutoState
        {
            get => (UiAutomationState) GetValue(AutoStateProperty);
            set => SetValue(AutoStateProperty, value);
        }

        private FormattedText m_formattedText;

        public AutomationStateIndicator()
        {
        }

        private static void AutoStatePropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is AutomationStateIndicator element)
            {
                // Clearing the cached text makes OnRender rebuild it with the new state's text and
                // brush. Only the font size is reapplied to a kept cache.
                element.m_formattedText = null;
                element.InvalidateVisual();
            }
        }

        /// <summary>
        /// These are plain properties. Changing them does not re-run measure or arrange, so the
        /// caller must invalidate layout.
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }

        protected override void ArrangeCore(Rect finalRect)
        {
            // The pen stroke is centred on the rectangle edge, so half of it would fall outside.
            // Shifting by half the thickness keeps the whole stroke inside the offset. For
            // example, thickness 2 and XOffset 10 shift X by 11.
            var halfThickness = BorderThickness / 2.0;

            finalRect.X += (XOffset + halfThickness);
            finalRect.Y += (YOffset + halfThickness);

            base.ArrangeCore(finalRect);
        }

        protected override Size MeasureCore(Size availableSize)
        {
            // The full thickness is taken off so that the outer edge of the stroke spans Width by
            // Height. For example, Width 30 with thickness 2 measures 28.
            return new Size(Width - BorderThickness, Height - BorderThickness);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var brush = UiAutomationStateToBrushConverter.ConvertToSolidColour(AutoState, "ShowProtectAsOff");
            drawingContext.DrawRoundedRectangle(Brushes.Transparent,
                new Pen(brush, BorderThickness), 
                new Rect(new Point(), RenderSize),
                CornerRadius, CornerRadius);

            // The text is cached until AutoState changes. FontSize has no change notification, so
            // it is reapplied on every render instead.
            if (m_formattedText == null)
            {
                var text = UiAutomationStateToTextConverter.ConvertToText(AutoState, "ShowProtectAsOff");
                m_formattedText = FormattedTextUtils.MakeFormattedTextWithDefaults(this, text, brush, FontSize);
            }
            else
            {
                m_formattedText.SetFontSize(FontSize);
            }

            var centerX = RenderSize.Width / 2.0;
            // Only the vertical position is centred against the text height.
            var centerY = (RenderSize.Height - m_formattedText.Height) / 2.0;
            drawingContext.DrawText(m_formattedText, new Point(centerX, centerY));
        }
    }
}
