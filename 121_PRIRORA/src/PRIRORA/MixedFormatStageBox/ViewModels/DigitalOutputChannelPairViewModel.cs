using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// A <see cref="ContainerViewModel"/> representing the
    /// a Digital Output Pair.
    /// </summary>
    public class DigitalOutputChannelPairViewModel : ContainerViewModel, IOutputChannelPairVm
    {
        /// <summary>
        /// Starts enabled; only a change in value raises PropertyChanged.
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// An output pair adds no child controls of its own and only refers to its two channels,
        /// which stay children of the parent container.
        /// </summary>
        public DigitalOutputChannelPairViewModel(IChannelVm first, IChannelVm second)
        {
            First = first;
            Second = second;
        }

        #region IChannelPairVm

        /// <summary>
        /// Index is the 1-based pair number set by the creator; it carries no scope index attribute
        /// here, unlike in the input pair.
        /// </summary>
        public int Index { get; set; }

        public IChannelVm First { get; private set; }

        public IChannelVm Second { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the pair controls should be enabled.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value) return;
                enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }
        #endregion IChannelPairVm
    }
}
