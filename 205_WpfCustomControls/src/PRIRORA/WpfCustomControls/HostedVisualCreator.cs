using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>Makes the visual that a <see cref="HostedVisualCreator"/> shows on its own thread.</summary>
    public delegate Visual VisualCreatorDelegate();

    /// <summary>
    /// Shows elements that live on another dispatcher's thread inside this thread's window: the element is made on
    /// <see cref="LocalDispatcher"/> and drawn there, through a <see cref="HostVisual"/> placed in a
    /// <see cref="VisualWrapper"/>.
    /// </summary>
    public class HostedVisualCreator
    {
        public HostedVisualCreator(Dispatcher localDispatcher)
        {
            LocalDispatcher = localDispatcher;
        }

        public Dispatcher LocalDispatcher { get; }

        /// <summary>
        /// Called on the wrapper's thread. The element is made and joined to the host on <see cref="LocalDispatcher"/>
        /// before this returns, so work queued there afterwards finds it made.
        /// </summary>
        public HostVisual CreateVisualTargetHostedFrameworkElement(VisualCreatorDelegate creatingDelegate, VisualWrapper wrapper)
        {
            var hostVisual = new HostVisual();
            wrapper.Child = hostVisual;

            void CreateOnLocalThread()
            {
                var source = new VisualTargetPresentationSource(hostVisual);
                source.RootVisual = creatingDelegate();
            }

            if (LocalDispatcher.CheckAccess())
            {
                CreateOnLocalThread();
            }
            else
            {
                LocalDispatcher.Invoke(CreateOnLocalThread);
            }

            return hostVisual;
        }
    }
}
