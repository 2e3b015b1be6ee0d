/*
 * Turns three button gestures into commands: the pre-press and the hold-release both act on the
 * inherited Replay member, and a plain release presses Protect instead. The command parameter is
 * never used.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Helper;
using System.Windows.Input;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips.DynamicAutomation
{
    public class DynamicAutomationStateSetterViewModel : PathAutomationStatesViewModel
    {
        public DynamicAutomationStateSetterViewModel()
        {
            // The commands are built once here and kept in readonly fields, so every binding to a
            // command property gets the same instance for the object's lifetime.
            _ButtonPrePressCommand = new RelayCommand(ButtonPrePress);
            _HoldButtonReleaseCommand = new RelayCommand(HoldButtonRelease);
            _ButtonReleaseCommand = new RelayCommand(ButtonRelease);
        }

        public ICommand ButtonPrePressCommand { get { return _ButtonPrePressCommand; } }
        public ICommand HoldButtonReleaseCommand { get { return _HoldButtonReleaseCommand; } }
        public ICommand ButtonReleaseCommand { get { return _ButtonReleaseCommand; } }

        private readonly ICommand _ButtonPrePressCommand;
        private readonly ICommand _HoldButtonReleaseCommand;
        private readonly ICommand _ButtonReleaseCommand;

        private void ButtonPrePress(object obj)
        {
            Replay.SendPrePress();
        }

        private void HoldButtonRelease(object obj)
        {
            Replay.SendPress();
        }

        /// <summary>
        /// A plain release sends to Protect rather than Replay, so the two release commands act on
        /// different targets.
        /// </summary>
        private void ButtonRelease(object obj)
        {
            Protect.SendPress();
        }


    }
}
