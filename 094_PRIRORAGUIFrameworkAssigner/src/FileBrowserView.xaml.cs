namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using VirtualKeyboard;

    /// <summary>
    /// Interaction logic for FileBrowserView.xaml
    /// </summary>
    public partial class FileBrowserView : UserControl
    {
        /// <summary>
        /// Style for the file list, left null by default so the list keeps whatever style the XAML
        /// gives it.
        /// </summary>
        public static readonly DependencyProperty FileListStyleProperty = DependencyProperty.Register("FileListStyle", typeof(Style), typeof(FileBrowserView), new PropertyMetadata(null));

        /// <summary>
        /// Indicates whether the column headers for the file listbox should be displayed.  Defaults to hidden.
        /// </summary>
        public static readonly DependencyProperty DisplayColumnHeadersProperty = DependencyProperty.Register("DisplayColumnHeaders", typeof(bool), typeof(FileBrowserView), new PropertyMetadata(false));

        /// <summary>
        /// Selection captured once on load; it is restored at most once and cleared after use.
        /// </summary>
        private object lastSelectedItem;

        public FileBrowserView()
        {
            this.InitializeComponent();

            Loaded += this.OnLoaded;
            // Listening for lost focus lets a selection cleared while the list had focus be put
            // back.
            this.FileBrowserList.LostKeyboardFocus += this.FileBrowserListOnLostKeyboardFocus;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            lastSelectedItem = this.FileBrowserList.SelectedItem;
        }

        private void FileBrowserListOnLostKeyboardFocus(object sender,
                                                        KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            // Restores only in single selection mode, and only when a remembered item exists and
            // the list now has none.
            if (lastSelectedItem != null
                && FileBrowserList.SelectedItem == null
                && FileBrowserList.SelectionMode == SelectionMode.Single)
            {
                FileBrowserList.SelectedItem = lastSelectedItem; // Add back selection. 
                // Cleared so later focus losses do not restore a stale item again.
                lastSelectedItem = null;
            }
        }

        public Style FileListStyle
        {
            set { SetValue(FileListStyleProperty, value); }
            get { return (Style) GetValue(FileListStyleProperty); }
        }

        /// <summary>
        /// Controls the visibility of the columns header for the folders and files list.  Can be set on the FolderBrowser
        /// or the FileBrowser list.
        /// </summary>
        public bool DisplayColumnHeaders
        {
            set { SetValue(DisplayColumnHeadersProperty, value); }
            get { return (bool) GetValue(DisplayColumnHeadersProperty); }
        }

        private void NewDirButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The keyboard edits the new folder name box in place; null text and title leave both
            // unset.
            KeyboardWindow.ShowKeyboard(
                NewDirNameTextBox,
                null,
                KeyboardWindow.VirtualKeyboardPositioningMode.Center,
                null,
                false);
        }
    }
}
