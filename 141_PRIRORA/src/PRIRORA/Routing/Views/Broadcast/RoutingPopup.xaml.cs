/*
 * Popup that copies its DataContext to the inner Options element only when that context is a
 * SubjectRoutingViewModel, refreshing the copy on every change and clearing it on close. After
 * loading outside the designer it anchors to the main window, and it closes itself once Options is
 * no longer visible.
 */
namespace PRIRORA.Routing.Views.Broadcast
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using WpfCustomControls;

    public partial class RoutingPopup
    {
        public RoutingPopup()
        {
            InitializeComponent();
            // Called here because DataContextChanged is subscribed only afterward, so a context
            // already present would otherwise never reach Options.
            CopyOptions();
            Loaded += OnLoaded;
            DataContextChanged += OnDataContextChanged;
        }

        private void CopyOptions()
        {
            var initialDataContext = DataContext;

            Options.DataContext = initialDataContext is Routing.ViewModels.SubjectRoutingViewModel
                ? initialDataContext
                : null;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            CopyOptions();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                PlacementTarget = Application.Current.MainWindow;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Options.DataContext = null;
        }

        /// <summary>
        /// Reads Options.IsVisible, not the event arguments. Setting IsOpen to false closes the
        /// popup, which runs OnClosed and clears the copied context.
        /// </summary>
        private void RoutingMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!Options.IsVisible)
            {
                IsOpen = false;
            }
        }
    }
}
