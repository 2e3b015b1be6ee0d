using System.ComponentModel;

namespace PRIRORA.Effects.ViewModels.Tools.MatrixMixer
{
    /// <summary>
    /// Where a displayed output column of the matrix mixer sits among the displayed columns (MatrixMixerViewModel
    /// sets it whenever the number of displayed outputs changes; its crosspoints and mutes share it).
    /// </summary>
    public class MatrixMixerDisplayedOutputInfo : INotifyPropertyChanged
    {
        private bool isFirstDisplayedOutput;
        private bool isLastDisplayedOutput;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsFirstDisplayedOutput
        {
            get { return isFirstDisplayedOutput; }
            set
            {
                if (isFirstDisplayedOutput == value) return;
                isFirstDisplayedOutput = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFirstDisplayedOutput)));
            }
        }

        public bool IsLastDisplayedOutput
        {
            get { return isLastDisplayedOutput; }
            set
            {
                if (isLastDisplayedOutput == value) return;
                isLastDisplayedOutput = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLastDisplayedOutput)));
            }
        }
    }
}
