/*
 * Builds the view model for one DSP core rank. It owns a Main PSU and a Backup PSU status child,
 * that rank's port list, redundancy icons and an FX loop, all added as children so LoadInScope
 * loads them into the assigner scope. Cards are derived from the rank's primary ports.
 * RebuildCards runs on Update and again whenever any primary port's split mode changes, each time
 * replacing Cards with a new collection. Until one of these happens, Cards is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.StatusStrip.Data;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig
{
    public class DspCoreViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private DspCorePsuStatusViewModel m_mainPsu;
        private DspCorePsuStatusViewModel m_backupPsu;
        private readonly BroadcastBlacklightPortViewModel[] m_ports;
        private bool m_isRedundancyEnabled;
        private bool m_isLocalIoFitted;
        private ObservableCollection<CardViewModel> m_cards;
        private RedundancyRank m_rank;
        private RedundancyIconsViewModel m_redundancyIconsViewModel;
        private FXLoopViewModel m_fxLoop;

        /// <summary>
        /// Rank must be set first, because the PSU children, ports, icons and FX loop are all
        /// created from it.
        /// </summary>
        public DspCoreViewModel(RedundancyRank rank)
        {
            Rank = rank;

            MainPsu = new DspCorePsuStatusViewModel(rank, RedundancyRank.Main);
            BackupPsu = new DspCorePsuStatusViewModel(rank, RedundancyRank.Backup);

            AddChildren(MainPsu);
            AddChildren(BackupPsu);

            // The port array is fixed for the life of this object; only Cards is rebuilt from
            // ports later.
            m_ports = BroadcastBlacklightPortViewModel.GetPortsByDspCoreRedundancyRank(rank);
            AddChildren(m_ports);

            AddChildren(
                RedundancyIconsViewModel = new RedundancyIconsViewModel(rank),
                FxLoop = new FXLoopViewModel(rank));

            // Each primary port's split flag is watched, so switching one port between redundant
            // and Split Mode regroups the cards at once. These handlers are never removed here.
            foreach (var port in BroadcastBlacklightPortViewModel.GetPrimaryPortsByDspCoreRedundancyRank(Rank))
            {
                port.IsInSplitMode.BoolValueChanged += OnSplitModeChanged;  
            }
            // Forwards the icon LED change as a change of IsEngineConnected, which has no backing
            // field of its own.
            RedundancyIconsViewModel.Connected.BoolStateChanged += EngineConnectedStatusChanged;
        }


        public DspCorePsuStatusViewModel MainPsu
        {
            get => m_mainPsu;
            private set => m_mainPsu = value;
        }

        public DspCorePsuStatusViewModel BackupPsu
        {
            get => m_backupPsu;
            private set => m_backupPsu = value;
        }

        public RedundancyRank Rank
        {
            get => m_rank;
            private set => m_rank = value;
        }

        public RedundancyIconsViewModel RedundancyIconsViewModel
        {
            get => m_redundancyIconsViewModel;
            private set => m_redundancyIconsViewModel = value;
        }

        /// <summary>
        /// Read live from the Connected LED of the redundancy icons each time it is asked.
        /// </summary>
        public bool IsEngineConnected 
        {
            get => RedundancyIconsViewModel.Connected.BoolLedState;
        }

        public void EngineConnectedStatusChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(IsEngineConnected));
        }

        /// <summary>
        /// The setter raises a change notification. Because RebuildCards assigns a new collection
        /// before filling it, views rebind to the new instance and then see each Add.
        /// </summary>
        public ObservableCollection<CardViewModel> Cards
        {
            get { return m_cards; }
            private set
            {
                m_cards = value;
                OnPropertyChanged(nameof(Cards));
            }
        }

        public FXLoopViewModel FxLoop
        {
            get => m_fxLoop;
            private set => m_fxLoop = value;
        }

        public bool IsRedundancyEnabled
        {
            get => m_isRedundancyEnabled;
            private set
            {
                m_isRedundancyEnabled = value;
                OnPropertyChanged(nameof(IsRedundancyEnabled));
            }
        }

        public bool IsLocalIoFitted
        {
            get => m_isLocalIoFitted;
            set
            {
                m_isLocalIoFitted = value;
                OnPropertyChanged(nameof(IsLocalIoFitted));
            }
        }

        private void OnSplitModeChanged(object sender, EventArgs e)
        {
            RebuildCards();
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
        }

        /// <summary>
        /// Stores the flag and then regroups the cards. The flag is not used by RebuildCards; each
        /// card's redundancy comes from its own port's split mode.
        /// </summary>
        public void Update(bool isRedundancyEnabled)
        {
            IsRedundancyEnabled = isRedundancyEnabled;
            RebuildCards();
        }

        private void RebuildCards()
        {
            // A fresh collection each time, so cards from the previous layout never linger.
            Cards = new ObservableCollection<CardViewModel>();
            
            var ports = BroadcastBlacklightPortViewModel.GetPrimaryPortsByDspCoreRedundancyRank(Rank);

            // Every port must belong to a card
            Dictionary<int, List<BroadcastBlacklightPortViewModel>> cardNumberToPortsDictionary =
                new Dictionary<int, List<BroadcastBlacklightPortViewModel>>();

            foreach (var port in ports)
            {
                int cardNumber;
                bool isRedundancyEnabled;

                // Split Mode pairs neighbouring ports onto one card. Port 1 gives 0 + 1 = card 1,
                // port 2 gives 1 + 0 = card 1, port 3 gives card 2 and port 4 gives card 2.
                if (port.IsInSplitMode.BoolValue)
                {
                    var isOddNumberedPort = port.Number % 2 == 1;
                    cardNumber = port.Number / 2 + (isOddNumberedPort ? 1 : 0);
                    isRedundancyEnabled = false;

                    // Only the odd port creates the list, so the even partner relies on the odd
                    // port having come earlier in the enumeration. Otherwise the lookup on the
                    // next line finds no key.
                    if (isOddNumberedPort)
                    {
                        // The port is going to be the first in a Split Mode pair of ports
                        // so create a new key-value pair in the Cards Dictionary.
                        cardNumberToPortsDictionary[cardNumber] = new List<BroadcastBlacklightPortViewModel>(2);
                    }

                    cardNumberToPortsDictionary[cardNumber].Add(port); // Add to the port to the card
                }
                else
                {
                    // A redundant card is keyed by the port's own number. It takes its two ports
                    // from the rank's redundant pair lookup rather than from this loop.
                    cardNumber = port.Number;
                    isRedundancyEnabled = true;

                    cardNumberToPortsDictionary[cardNumber] =
                        new List<BroadcastBlacklightPortViewModel>(
                            BroadcastBlacklightPortViewModel.GetRedundantPortPairPerBlacklightCardNumber(Rank,
                                port.Number));
                }
                // A card is made only once its list holds two ports. In Split Mode that happens on
                // the even port of a pair; in redundant mode it happens at once if the lookup
                // returned a pair.
                var cardPorts = cardNumberToPortsDictionary[cardNumber];
                if (cardPorts.Count == 2)
                {
                    Cards.Add(new CardViewModel(isRedundancyEnabled, cardPorts, cardNumber));
                }
            }
        }
    }
}
