/*
 * Holds one card's number, its ports and whether it runs with redundancy or in Split Mode, for a
 * bound view. The constructor and UpdatePorts copy the given ports into a fresh
 * ObservableCollection. The number and redundancy flag raise change notifications when set.
 */
using PRIRORA.UIFramework;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig
{
    public class CardViewModel : UIFramework.ViewModel
    {
        private int m_cardNumber;
        /// <summary>
        /// True if a single BL port is dedicated to the card
        /// False if the card is in Split Mode
        /// </summary>
        private bool m_isRedundancyEnabled;

        private ObservableCollection<BroadcastBlacklightPortViewModel> m_ports;

        /// <summary>
        /// The ports sequence is copied into a new collection, so later changes to the caller's
        /// sequence do not reach Ports.
        /// </summary>
        public CardViewModel(bool isRedundancyEnabled, IEnumerable<BroadcastBlacklightPortViewModel> ports, int cardNumber)
        {
            Ports = new ObservableCollection<BroadcastBlacklightPortViewModel>(ports);
            IsRedundancyEnabled = isRedundancyEnabled;
            Number = cardNumber;
        }

        public bool IsRedundancyEnabled
        {
            get => m_isRedundancyEnabled;
            protected set
            {
                m_isRedundancyEnabled = value;
                OnPropertyChanged(nameof(IsRedundancyEnabled));
            }
        }

        public int Number
        {
            get => m_cardNumber;
            private set
            {
                m_cardNumber = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        public ObservableCollection<BroadcastBlacklightPortViewModel> Ports
        {
            get => m_ports;
            private set => m_ports = value;
        }

        /// <summary>
        /// Swaps in a new collection instead of clearing and refilling the current one, so the new
        /// ports come in the order of newPorts.
        /// </summary>
        public void UpdatePorts(BroadcastBlacklightPortViewModel[] newPorts)
        {
            Ports = new ObservableCollection<BroadcastBlacklightPortViewModel>(newPorts);
        }
    }
}
