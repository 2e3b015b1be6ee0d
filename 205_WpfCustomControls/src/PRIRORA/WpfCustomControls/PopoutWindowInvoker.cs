using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using PRIRORA.NetworkTypes;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Presents a pop-out (its <see cref="Popup.Child"/>) beside the view that holds it while
    /// <see cref="IsPresentingPopout"/> is set (the channel view's path link and path copy pop-outs, the EQ filters'
    /// pop-out). A press outside the pop-out closes it, and so does its main window (an <see cref="IPopoutWindowParent"/>)
    /// being deselected or moved; each change is told through <see cref="IsPresentingPopoutChanged"/>.
    /// </summary>
    public class PopoutWindowInvoker : Popup
    {
        public static readonly DependencyProperty IsPresentingPopoutProperty =
            DependencyProperty.Register(nameof(IsPresentingPopout), typeof(bool), typeof(PopoutWindowInvoker),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsPresentingPopoutPropertyChanged));

        private IPopoutWindowParent parentWindow;

        public PopoutWindowInvoker()
        {
            StaysOpen = false;
            Placement = PlacementMode.Right;
        }

        public bool IsPresentingPopout
        {
            get { return (bool)GetValue(IsPresentingPopoutProperty); }
            set { SetValue(IsPresentingPopoutProperty, value); }
        }

        /// <summary>Raised each time <see cref="IsPresentingPopout"/> changes, with its new value.</summary>
        public event EventHandler<BoolValueEventArgs> IsPresentingPopoutChanged;

        /// <summary>
        /// Sets the pop-out's height and its offset from where it is placed.
        /// </summary>
        public void SetPopoutWindowHeightAndOffset(double height, double horizontalOffset, double verticalOffset)
        {
            if (Child is FrameworkElement popout)
            {
                popout.Height = height;
            }
            HorizontalOffset = horizontalOffset;
            VerticalOffset = verticalOffset;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Closed by a press outside it: the pop-out is no longer presented.
            IsPresentingPopout = false;
        }

        private static void OnIsPresentingPopoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var invoker = (PopoutWindowInvoker)d;
            var presenting = (bool)e.NewValue;

            if (presenting)
            {
                invoker.parentWindow = Window.GetWindow(invoker) as IPopoutWindowParent;
                if (invoker.parentWindow != null)
                {
                    invoker.parentWindow.DeselectedOrMoved += invoker.ParentWindow_DeselectedOrMoved;
                }
            }
            else if (invoker.parentWindow != null)
            {
                invoker.parentWindow.DeselectedOrMoved -= invoker.ParentWindow_DeselectedOrMoved;
                invoker.parentWindow = null;
            }

            invoker.IsOpen = presenting;
            invoker.IsPresentingPopoutChanged?.Invoke(invoker, BoolValueEventArgs.GetBoolValueEventArgs(presenting));
        }

        private void ParentWindow_DeselectedOrMoved(object sender, EventArgs e)
        {
            IsPresentingPopout = false;
        }
    }
}
