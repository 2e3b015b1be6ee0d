using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Shows a visual that lives on a dispatcher thread of its own, <see cref="LocalDispatcher"/>, inside this thread's
    /// window (the channel strips' selection bar masks, 032 BarMaskWrapper): a derived wrapper makes the visual in
    /// <see cref="CreateVisual"/>, which runs on that thread while the wrapper is made; the visual is changed there,
    /// through <see cref="LocalDispatcher"/>. A visual that is a <see cref="FrameworkElement"/> takes the wrapper's size.
    /// </summary>
    public abstract class FrameworkElementWrapper : VisualWrapper
    {
        /// <summary>One thread draws the visuals of every wrapper.</summary>
        private static readonly Lazy<HostedVisualCreator> creator =
            new Lazy<HostedVisualCreator>(() => new HostedVisualCreator(StartDispatcher()), LazyThreadSafetyMode.ExecutionAndPublication);

        private Visual visual;

        protected FrameworkElementWrapper()
        {
            creator.Value.CreateVisualTargetHostedFrameworkElement(() => visual = CreateVisual(), this);
            SizeChanged += OnSizeChanged;
        }

        /// <summary>The dispatcher of the thread the visual lives on.</summary>
        public Dispatcher LocalDispatcher => creator.Value.LocalDispatcher;

        /// <summary>Makes the visual; runs on <see cref="LocalDispatcher"/>'s thread.</summary>
        protected abstract Visual CreateVisual();

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var size = e.NewSize;
            LocalDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (visual is FrameworkElement element)
                {
                    element.Width = size.Width;
                    element.Height = size.Height;
                    // A root element has no parent to lay it out again.
                    element.Measure(size);
                    element.Arrange(new Rect(size));
                }
            }));
        }

        private static Dispatcher StartDispatcher()
        {
            Dispatcher dispatcher = null;
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    ready.Set();
                    Dispatcher.Run();
                })
                {
                    Name = "Hosted visuals",
                    IsBackground = true
                };
                // WPF's elements need a single-threaded apartment.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
            }
            return dispatcher;
        }
    }
}
