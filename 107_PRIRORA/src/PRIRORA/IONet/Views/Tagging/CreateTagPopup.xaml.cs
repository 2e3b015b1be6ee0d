using System.Diagnostics;
using System.Windows;
using PRIRORA.WpfCustomControls;
using PRIRORA.IONet.ViewModels.Tagging;

namespace PRIRORA.IONet.Views.Tagging
{
    /// <summary>
    /// Popup view for creating a tag.
    /// </summary>
    public partial class CreateTagPopup : AppMenuWindowPopup
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateTagPopup()
        {
            // The popup's controls exist only after this call; UpdateOkButton below depends on it.
            this.InitializeComponent();

            // The name box starts empty, so OK starts disabled until something is typed.
            this.UpdateOkButton();
        }

        #region Properties...

        /// <summary>
        /// Gets the DataContext as a TaggingContextViewModel.
        /// </summary>
        private TaggingContextViewModel TaggingContextViewModel
        {
            get
            {
                object obj = this.DataContext;
                // No DataContext yet is an expected state and is not logged.
                if (obj == null)
                {
                    return null;
                }

                // "as" gives null for a wrong type instead of throwing; that case is traced so a
                // mis-set DataContext shows up rather than OK silently doing nothing.
                TaggingContextViewModel result = obj as TaggingContextViewModel;
                if (result == null)
                {
                    global::IONet.Views.ViewsTrace.Source.TraceEvent(TraceEventType.Error, 0, "CreateTagPopup: DataContext is {0} but expected {1}.", new object[]
                    {
                        obj.GetType(),
                        typeof(TaggingContextViewModel),
                    });
                    return null;
                }

                return result;
            }
        }

        #endregion

        #region Methods...

        /// <summary>
        /// Enables the OK button only when a name has been entered.
        /// </summary>
        private void UpdateOkButton()
        {
            // Only null or empty disables OK; a name of spaces still enables it.
            okButton.IsEnabled = !string.IsNullOrEmpty(nameTextBox.Text);
        }

        /// <summary>
        /// Reapplies the state of the top level check box.
        /// </summary>
        private void RefreshTopLevelCheckBox()
        {
            topLevelCheckBox.IsChecked = this.topLevelCheckBox.IsChecked;
        }

        #endregion

        #region Event handlers...

        /// <summary>
        /// Cancel button was clicked.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
        }

        /// <summary>
        /// OK button was clicked.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            TaggingContextViewModel vm = this.TaggingContextViewModel;
            if (vm == null)
            {
                return;
            }

            var name = this.nameTextBox.Text;
            // Repeats the rule from UpdateOkButton so an empty name never reaches the view model.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            var topLevelRequired = this.topLevelCheckBox.IsChecked;
            // IsChecked is a nullable bool; null (indeterminate) counts as not top level.
            bool topLevel = topLevelRequired.HasValue && topLevelRequired.Value;
            vm.CreateTagAsync(name, topLevel);
            // The popup closes as soon as creation is started, without waiting for it to finish.
            this.IsOpen = false;
        }

        /// <summary>
        /// Name text box text changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void NameTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.UpdateOkButton();
        }

        /// <summary>
        /// Top level check box was clicked.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void TopLevelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshTopLevelCheckBox();
        }

        #endregion
    }
}
