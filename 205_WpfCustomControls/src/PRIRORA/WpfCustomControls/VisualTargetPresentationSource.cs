using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The presentation source of a tree drawn on its own thread into a <see cref="HostVisual"/> of another
    /// thread's window; made on the drawing thread.
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
        private readonly VisualTarget visualTarget;

        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            visualTarget = new VisualTarget(hostVisual);
        }

        public override Visual RootVisual
        {
            get => visualTarget.RootVisual;
            set
            {
                Visual oldRoot = visualTarget.RootVisual;
                visualTarget.RootVisual = value;
                RootChanged(oldRoot, value);

                // Nothing above lays the tree out: the root takes the size it asks for.
                if (value is UIElement rootElement)
                {
                    rootElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                }
            }
        }

        public override bool IsDisposed => false;

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return visualTarget;
        }
    }
}
