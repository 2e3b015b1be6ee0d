/*
 * Wraps an action in a command whose can-execute check just reads Pressable, so the owner enables
 * or disables pressing by setting that property.
 */
using System;
using System.Windows.Input;
using PRIRORA.ViewModel.Helper;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    public class PressCommandViewModel : PRIRORA.UIFramework.ViewModel
    {
        public PressCommandViewModel(Action<object> cmdAction)
        {
            cmd = new RelayCommand(cmdAction, CanPress);
        }

        public ICommand Cmd => cmd;

        public bool Pressable
        {
            get { return pressable; }
            // Equal values are ignored. CanPress reads the new value the next time the command is
            // queried.
            set
            {
                if (pressable == value)
                    return;
                pressable = value;
                OnPropertyChanged("Pressable");
            }
        }

        private bool CanPress(object parameter)
        {
            return Pressable;
        }

        private bool pressable;
        private readonly ICommand cmd;
    }
}
