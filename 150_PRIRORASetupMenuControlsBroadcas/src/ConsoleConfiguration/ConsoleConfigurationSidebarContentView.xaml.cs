/*
 * Code-behind for a sidebar panel that passes its buttons' actions (edit toggle, delete, move,
 * copy, interop toggle) to a ConsoleConfigurationViewModel held in DataContext. Editing is
 * switched off whenever a new DataContext arrives or the panel becomes hidden, and interop mode is
 * switched off whenever the interop border's visibility changes. Every handler first resolves the
 * view model and does nothing when it is null. Two lookups exist: the property writes an error
 * trace when DataContext holds another type, while GetViewModel returns null without tracing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using SetupMenu.Controls.Broadcast;
using PRIRORA.ViewModel.ConsoleConfig;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.ConsoleConfiguration
{
    public partial class ConsoleConfigurationSidebarContentView
    {
        public ConsoleConfigurationSidebarContentView()
        {
            InitializeComponent();

            // A newly assigned view model always starts out non-editable because of this handler.
            this.DataContextChanged += OnDataContextChanged;
        }
        
        /// <summary>
        /// Re-evaluated on each access. Null DataContext gives null silently, and a DataContext of
        /// another type also gives null but logs an error naming the actual and expected types.
        /// </summary>
        private ConsoleConfigurationViewModel ConsoleConfigurationViewModel
        {
            get
            {
                if (this.DataContext is null)
                {
                    return null;
                }

                if (this.DataContext is ConsoleConfigurationViewModel viewModel)
                {
                    return viewModel;
                }

                Tracing.Source.TraceEvent(TraceEventType.Error,
                                          0,
                                          "{0}: DataContext is {1} but expected {2}.",
                                          nameof(ConsoleConfigurationSidebarContentView),
                                          this.DataContext.GetType(),
                                          typeof(ConsoleConfigurationViewModel));

                return null;
            }
        }

        /// <summary>
        /// The property reads the current DataContext, so this resets the newly assigned view
        /// model, not the one being replaced.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (this.ConsoleConfigurationViewModel is not null)
            {
                this.ConsoleConfigurationViewModel.IsEditable = false;
            }
        }

        private void EditButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.ConsoleConfigurationViewModel is not null)
            {
                this.ConsoleConfigurationViewModel.IsEditable = !this.ConsoleConfigurationViewModel.IsEditable;
            }
        }

        /// <summary>
        /// Deletion is bound to the button's hold-release event rather than to a plain click.
        /// </summary>
        private void DeleteButton_OnHoldReleased(object sender, RoutedEventArgs e)
        {
            if (this.ConsoleConfigurationViewModel is not null)
            {
                this.ConsoleConfigurationViewModel.Delete();
            }
        }

        private void MoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ConsoleConfigurationViewModel is not null)
            {
                this.ConsoleConfigurationViewModel.Move();
            }
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ConsoleConfigurationViewModel is not null)
            {
                this.ConsoleConfigurationViewModel.Copy();
            }
        }

        /// <summary>
        /// Only hiding clears editing; becoming visible again leaves IsEditable false until Edit is
        /// pressed.
        /// </summary>
        private void ConsoleConfigurationSidebarContentView_OnIsVisibleChanged(object sender,
                                                                               DependencyPropertyChangedEventArgs e)
        {
            if (this.ConsoleConfigurationViewModel is null)
            {
                return;
            }

            if (!this.IsVisible)
            {
                this.ConsoleConfigurationViewModel.IsEditable = false;
            }
        }

        /// <summary>
        /// Same cast as the property but without the error trace, used by the interop handlers.
        /// </summary>
        private ConsoleConfigurationViewModel GetViewModel()
        {
            return this.DataContext as ConsoleConfigurationViewModel;
        }

        /// <summary>
        /// Runs on both showing and hiding, so any visibility change of the border leaves interop
        /// mode off.
        /// </summary>
        private void InteropBorder_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var consoleConfigurationViewModel = this.GetViewModel();

            if (consoleConfigurationViewModel is null)
            {
                return;
            }

            consoleConfigurationViewModel.IsInInteropMode = false;
        }

        private void ConsoleConfigInteropButton_Click(object sender, RoutedEventArgs e)
        {
            var consoleConfigurationViewModel = this.GetViewModel();

            if (consoleConfigurationViewModel is null)
            {
                return;
            }

            consoleConfigurationViewModel.IsInInteropMode = !consoleConfigurationViewModel.IsInInteropMode;
        }
    }
}
