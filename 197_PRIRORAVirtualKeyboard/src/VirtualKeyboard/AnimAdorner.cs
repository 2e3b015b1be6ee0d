/*
 * Outlines an adorned element with a red 2-unit rectangle whose opacity pulses once the adorner
 * loads. The constructor only hooks Loaded, and the animation starts there.
 */
namespace VirtualKeyboard
{
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    internal class AnimAdorner : Adorner
    {
        private readonly Pen pen = new Pen(new SolidColorBrush(Colors.Red), 2);

        public AnimAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.Loaded += this.AnimAdorner_Loaded;
        }

        private void AnimAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            // AutoReverse makes each 1-second fade from 1 to 0 go back up over another second, so
            // one cycle lasts 2 seconds and repeats forever.
            var animation = new DoubleAnimation
                             {
                                 From = 1,
                                 To = 0,
                                 Duration = new Duration(TimeSpan.FromSeconds(1)),
                                 AutoReverse = true,
                                 RepeatBehavior = RepeatBehavior.Forever
                             };
            var storyboard = new Storyboard { Children = { animation } };
            Storyboard.SetTarget(storyboard, this);
            Storyboard.SetTargetProperty(animation, new PropertyPath(OpacityProperty));
            storyboard.Begin(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The rect starts at (0,0), so the outline matches the element's bounds.
            var rect = new Rect(this.AdornedElement.RenderSize);
            drawingContext.DrawRectangle(null, this.pen, rect, null);
            // Hit testing is off so clicks reach the adorned element.
            this.IsHitTestVisible = false;
        }
    }
}
