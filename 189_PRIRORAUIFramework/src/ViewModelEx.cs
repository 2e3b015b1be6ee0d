using System.Windows;
 
namespace PRIRORA.UIFramework
{
    /// <summary>
    /// Attaching a to a WPF <see cref="System.Windows.FrameworkElement"/>, causing the
    /// attached ViewModel's <see cref="ViewModel.ViewAttached"/> and <see cref="ViewModel.ViewDetached"/>
    /// to be executed when the Loaded/Unloaded events are raised (UserControls use Visibility). WPF's Loaded
    /// event guarantees that the framework element is actually part of the visual tree (when Loaded is raised, the
    /// UserControl's Parent is NOT null).
    /// </summary>
    public class ViewModelEx
    {
        /// <summary>
        /// Set this on a view to tie its Loaded and Unloaded events to the view model's attach
        /// count.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.RegisterAttached("ViewModel", typeof(ViewModel), typeof(ViewModelEx),
                                                new PropertyMetadata(OnViewModelChanged));

        public static ViewModel GetViewModel(DependencyObject sender)
        {
            return (ViewModel)sender.GetValue(ViewModelProperty);
        }

        public static void SetViewModel(DependencyObject sender, ViewModel viewModel)
        {
            sender.SetValue(ViewModelProperty, viewModel);
        }

        private static void OnViewModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement) sender;

            // Handlers are added only on the change from no view model to one, so swapping one
            // view model for another keeps a single subscription.
            if (e.OldValue == null && e.NewValue != null)
            {
                // Started being attached
                element.Loaded += AttachAction;
                element.Unloaded += DetachAction;
            }

            if (e.OldValue != null && e.NewValue == null)
            {
                // Stopped being attached
                element.Loaded -= AttachAction;
                element.Unloaded -= DetachAction;
            }


            // If the element is already loaded, Loaded will not fire again, so the old and new
            // view models are told directly; the old one is detached first.
            if (element.IsLoaded)
            {
                if ( e.OldValue != null )
                {
                    ((ViewModel) e.OldValue).ViewDetached(element);
                }

                if ( e.NewValue != null )
                {
                    ((ViewModel) e.NewValue).ViewAttached(element);
                }
            }
        }


        private static void AttachAction(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement) sender;

            // Reads the current value on each event, so the view model set most recently is the
            // one counted.
            GetViewModel(element).ViewAttached(element);
        }

        private static void DetachAction(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement) sender;

            GetViewModel(element).ViewDetached(element);
        }
    }
}
