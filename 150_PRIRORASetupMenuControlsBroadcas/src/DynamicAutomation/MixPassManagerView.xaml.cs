/*
 * Code-behind that passes events from the mix pass manager view to its view model. Releasing a
 * hold on the load control runs the view model's load command. The store-as and rename buttons
 * open an on-screen keyboard whose title is read from the view model.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.DynamicAutomation
{
    using System.Windows.Controls;
    using PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation;
    using PRIRORA.VirtualKeyboard;

    public partial class MixPassManagerView : UserControl
    {
        public MixPassManagerView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Acts only when DataContext is a MixPassManagerViewModel, so a null or different context
        /// makes the release do nothing.
        /// </summary>
        private void LoadMixPass_OnHoldReleased(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext is MixPassManagerViewModel vm)
            {
                var loadCommand = vm.Commands.LoadMixPassCommand;

                // CanExecute is checked first so a disabled load command is skipped rather than
                // run, and both calls pass null as the parameter.
                if (loadCommand.CanExecute(null))
                {
                    loadCommand.Execute(null);
                }
            }
        }

        private void StoreAs_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext is MixPassManagerViewModel vm)
            {
                var title = vm.StoreMixAsKeyboardTitle;
                // The keyboard opens empty rather than showing any existing name.
                var currentText = string.Empty;

                // Anchored to rootManager through AttachToControl positioning.
                KeyboardWindow.ShowKeyboard(
                    this.rootManager,
                    currentText,
                    KeyboardWindow.VirtualKeyboardPositioningMode.AttachToControl,
                    title);
            }
        }

        private void Rename_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext is MixPassManagerViewModel vm)
            {
                var title = vm.RenameMixKeyboardTitle;
                var currentText = string.Empty;

                // Works like store-as, but it is anchored to versionCache and uses the rename
                // title.
                KeyboardWindow.ShowKeyboard(
                    this.versionCache,
                    currentText,
                    KeyboardWindow.VirtualKeyboardPositioningMode.AttachToControl,
                    title);
            }
        }
    }
}
