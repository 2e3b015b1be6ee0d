namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;
    using UIFramework.FileBrowser;
    using VirtualKeyboard;

    /// <summary>
    /// Controls display for LoadSaveButtonsViewModel.
    /// 
    /// Includes Save, Load and To Default buttons, and the SaveAs button and text box.
    /// </summary>
    [StyleTypedProperty(Property = "ButtonStyle", StyleTargetType = typeof(WpfCustomControls.PriroraButton))]
    [StyleTypedProperty(Property = "HoldButtonStyle", StyleTargetType = typeof(WpfCustomControls.HoldButton))]
    public partial class LoadSaveButtonsView
    {
        /// <summary>
        /// Styles passed in from outside for the hold and regular buttons; when null the buttons
        /// keep their own styling.
        /// </summary>
        public static readonly DependencyProperty HoldButtonStyleProperty =
            DependencyProperty.Register("HoldButtonStyle", typeof(Style), typeof(LoadSaveButtonsView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(LoadSaveButtonsView), new UIPropertyMetadata(null));

        public LoadSaveButtonsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The hold style to set on the hold buttons
        /// </summary>
        public Style HoldButtonStyle
        {
            get { return (Style)GetValue(HoldButtonStyleProperty); }
            set { SetValue(HoldButtonStyleProperty, value); }
        }

        /// <summary>
        /// The regular button style to set on the regular buttons
        /// </summary>
        public Style ButtonStyle
        {
            get { return (Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        private void SaveAsButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Empty defaults keep the keyboard working when the data context is not a
            // LoadSaveButtonsViewModel.
            string title = "";
            string textForTextbox = "";
            var vm = DataContext as LoadSaveButtonsViewModel;
            if (vm != null)
            {
                title = vm.SaveAsKeyboardTitle;
                textForTextbox = vm.DefaultSaveAsFileName;
            }

            // The suggested file name is preloaded into the text box, and the title comes from the
            // view model when there is one.
            KeyboardWindow.ShowKeyboard(
                SaveAsFileNameTextbox,
                textForTextbox,
                KeyboardWindow.VirtualKeyboardPositioningMode.Center,
                title,
                false);
        }
    }
}
