/*
 * Keeps NotesTextBox in step with the SelectedCueNotes of a SceneNotesViewModel in DataContext,
 * and sends each text edit back through Apply. The viewModel field records the one model this view
 * is subscribed to. Because of this, attaching twice adds no second handler, and detaching
 * unsubscribes from that model even after DataContext has moved on. Loaded attaches, Unloaded
 * detaches, and a DataContext change detaches the old model before attaching the new one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails
{
	/// <summary>
	/// Interaction logic for SceneNotesView.xaml
	/// </summary>
	public partial class SceneNotesView: UserControl
	{
		public SceneNotesView()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Non-null only while this view holds a SelectedCueNotesChanged subscription on that
        /// model.
        /// </summary>
        private SceneNotesViewModel viewModel;
        private void AttachViewModel()
        {
            if (this.DataContext is SceneNotesViewModel model && viewModel == null)
            {
                model.SelectedCueNotesChanged += this.OnSelectedCueNotesChanged;
                this.viewModel = model;
                // Runs the handler at once, with null args, so the box shows the model's current
                // notes without waiting for a change event.
                OnSelectedCueNotesChanged(this, null);
            }
        }

        /// <summary>
        /// Dropping the subscription on unload stops the model's event from holding a reference to
        /// this view.
        /// </summary>
        private void DetachViewModel()
        {
            if (viewModel != null)
            {
                this.viewModel.SelectedCueNotesChanged -= this.OnSelectedCueNotesChanged;
                this.viewModel = null;
            }
        }

		private void OnSelectedCueNotesChanged(Object sender, EventArgs eventArgs)
		{
			if (DataContext is SceneNotesViewModel)
			{
				// Reads the notes from the current DataContext rather than from the event sender.
				NotesTextBox.Text = ((SceneNotesViewModel) DataContext).SelectedCueNotes;
			}
		}

		private void TextBox_OnTextChanged(Object sender, TextChangedEventArgs e)
		{
			// The full current text is passed to Apply on every change, and only when the sender
			// is a PriroraTextBox.
			if (DataContext is SceneNotesViewModel && sender is PriroraTextBox)
			{
				((SceneNotesViewModel) DataContext).Apply(((PriroraTextBox) sender).Text);
			}
		}

        private void SceneNotesView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Detaching first is needed because AttachViewModel does nothing while viewModel is
            // still set. Skipping the detach would keep the old model subscribed and ignore the
            // new one.
            this.DetachViewModel();
            this.AttachViewModel();
        }

        private void SceneNotesView_OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.AttachViewModel();
        }

        private void SceneNotesView_OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.DetachViewModel();
        }
    }
}
