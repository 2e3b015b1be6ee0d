using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.AssignerLib;
using PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.DynamicAutomation
{
    /// <summary>
    /// Control for Mix Bar Editor screen to store mix as
    /// </summary>
    public partial class MixPassStoreSoftKeysControl : UserControl
    {
        /// <summary>
        /// Without the design-mode check the assigner would be built whenever the designer loads
        /// the control.
        /// </summary>
        public MixPassStoreSoftKeysControl()
        {
            InitializeComponent();

            // Don't hook-up while we're in design mode (the Visual Studio Loader doesn't like this!)
            if (!DesignerProperties.GetIsInDesignMode((DependencyObject) this))
            {
                InitSwitches();
            }
        }

        #region Switch Assigner

        private void InitSwitches()
        {

            // Builds the assigner function; SwitchAssignerEnactNewState is handed in as the
            // callback for the key.
            var mix = new EventTriggerSwitchAssignerFunction
            ("MixPassStoreAs", NetworkTypes.AssignerRegularity.MixPass, 0, 0,
                new[]
                {
                    "StAs",
                    "Mix Pass Store As"
                },
                SwitchAssignerEnactNewState,
                ledOffColour: NetworkTypes.LedStatus.WhiteBright,
                switchType: NetworkTypes.LedColourType.None
            );


        }

        /// <summary>
        /// Queued on the UI dispatcher instead of showing the keyboard inside the switch callback,
        /// so the GUI is not left disabled while it opens.
        /// </summary>
        private void SwitchAssignerEnactNewState()
        {
            // Need to do this so that GUI not disable (only includes buttons that can be clicked)
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(ActivateKeyboard));
        }

        #endregion

        /// <summary>
        /// Activate Soft Keys
        /// </summary>
        private void ActivateKeyboard()
        {
            // Without a MixPassManagerViewModel there is no title to show, so the keyboard is not
            // opened.
            var mixData = DataContext as MixPassManagerViewModel;
            if (mixData == null) return;

            string name = mixData.StoreMixAsKeyboardTitle;
            // Starts from empty text, with the keyboard placed relative to the entry box.
            KeyboardWindow.ShowKeyboard(EntryAlphaNumericSoftKeys, "", KeyboardWindow.VirtualKeyboardPositioningMode.AttachToControl, name);
        }
    }
}
