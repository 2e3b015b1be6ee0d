/*
 * Builds the card, grouped-card and port-pair lists shown for bulk I/O configuration from the
 * current model, and assigns a number to every port on every card. Derived classes supply the
 * cards and choose the numbering scheme through the abstract members. The base class rebuilds
 * everything whenever the singleton model's current value changes, and once more when a derived
 * class calls FinishInit. Each rebuild replaces the three lists first and then renumbers, because
 * numbering walks AvailableCards and must see the fresh card set.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel.SystemCapabilities;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO
{
    public abstract class BulkIoConfigurationViewModel : ContainerViewModel
    {
        private BindingList<MadiPortRangeViewModel> availableCards;
        private BindingList<GroupedMadiBufferCardViewModel> availableGroupedCards;
        private BindingList<PortPairViewModel> availablePortPairs;

        public abstract string Classification { get; }

        #region Constructors
        protected BulkIoConfigurationViewModel()
        {
            // Every instance listens to the process-wide current model, so a model switch rebuilds
            // the lists and numbers for all live configuration views.
            ModelViewModel.Instance.CurrentChanged += OnCurrentModelChanged;
        }
        #endregion

        #region Getters and Setters

        public BindingList<MadiPortRangeViewModel> AvailableCards
        {
            get { return availableCards; }
            // Each update assigns a new list rather than editing the old one, so this change
            // notification is what tells bindings to pick up the new contents.
            private set
            {
                availableCards = value;
                OnPropertyChanged("AvailableCards");
            }
        }

        public BindingList<GroupedMadiBufferCardViewModel> AvailableGroupedCards
        {
            get { return availableGroupedCards; }
            private set
            {
                availableGroupedCards = value;
                OnPropertyChanged("AvailableGroupedCards");
            }
        }
 
        public BindingList<PortPairViewModel> AvailablePortPairs
        {
            get { return availablePortPairs; }
            private set
            {
                availablePortPairs = value;
                OnPropertyChanged("AvailablePortPairs");
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Runs the first rebuild outside the constructor because the base constructor runs before
        /// a derived constructor body, so overrides called from it could see uninitialised derived
        /// state.
        /// </summary>
        protected void FinishInit()
        {
            UpdateAvailableCards();
            UpdatePortNumbers();
        }

        #region Model to ViewModel Event Handlers
        private void OnCurrentModelChanged(object sender, System.EventArgs e)
        {
            UpdateAvailableCards();
            UpdatePortNumbers();
        }
        #endregion

        #region Event Trigger Method
        abstract protected IEnumerable<MadiPortRangeViewModel> GetAvailableCards(Model model);

        /// <summary>
        /// Default for configurations without grouped cards: an empty sequence, so
        /// AvailableGroupedCards is an empty list after an update rather than null.
        /// </summary>
        protected virtual IEnumerable<GroupedMadiBufferCardViewModel> GetAvailableGroupedCards(Model model)
        {
            return Enumerable.Empty<GroupedMadiBufferCardViewModel>();
        }

        private void UpdateAvailableCards()
        {
            var model = ModelViewModel.Instance.Current;

            var cards = GetAvailableCards(model).ToArray();
            AvailableCards = new BindingList<MadiPortRangeViewModel>(cards);

            var groupedCards = GetAvailableGroupedCards(model).ToArray();
            AvailableGroupedCards = new BindingList<GroupedMadiBufferCardViewModel>(groupedCards);

            // Port pairs are flattened from the ungrouped cards only, in card order; the grouped
            // cards contribute none.
            var pairs = cards.SelectMany(card => card.PortPairs).ToArray();
            AvailablePortPairs = new BindingList<PortPairViewModel>(pairs);
        }

        abstract protected bool IsNumberingPortsContiguously(Model model);

        abstract protected bool IsGroupingCards(Model model);

        private void UpdatePortNumbers()
        {
            var model = ModelViewModel.Instance.Current;

            // Contiguous numbering is checked first, so it wins when a derived class reports both
            // it and grouping as true.
            if (IsNumberingPortsContiguously(model))
            {
                NumberPortsContiguously();
            }
            else if (IsGroupingCards(model))
            {
                NumberPortsPerCardGroup();
            }
            else
            {
                NumberPortsPerCard();
            }
        }

        private void NumberPortsContiguously()
        {
            // Indexes the flattened port sequence across all cards, so two cards of 8 ports are
            // numbered 1 to 16.
            foreach (var indexPort in AvailableCards.SelectMany(card => card.BulkIOPorts).Select((port, index) => new { port, index }))
            {
                // set the Port Number to the index + 1 since we are numbering them sequencially
                indexPort.port.PortNumber = (short)(indexPort.index + 1);
            }
        }

        private void NumberPortsPerCard()
        {
            // Here the index is taken inside each card before flattening, so every card restarts
            // at 1: two cards of 8 ports give 1 to 8 twice.
            foreach (var indexPort in AvailableCards.SelectMany(card => card.BulkIOPorts.Select((port, index) => new { port, index })))
            {
                // set the Port Number to the index + 1 since we are numbering them sequencially within each card
                indexPort.port.PortNumber = (short)(indexPort.index + 1);
            }
        }

        private void NumberPortsPerCardGroup()
        {
            // Cards are numbered in pairs: the first two cards share one run, for example 1 to 16
            // for two 8-port cards, and the next loop restarts at 1 for the third and fourth.
            // Cards after the fourth are not touched here and keep whatever numbers they already
            // held.
            foreach (var indexPortPair in AvailableCards.Take(2).SelectMany(card => card.BulkIOPorts).Select((port, index) => new { port, index }))
            {
                // set the Port Number to the index + 1 since we are numbering them sequencially over cards
                indexPortPair.port.PortNumber = (short)(indexPortPair.index + 1);
            }

            foreach (var indexPortPair in AvailableCards.Skip(2).Take(2).SelectMany(card => card.BulkIOPorts).Select((port, index) => new { port, index }))
            {
                // set the Port Number to the index + 1 since we are numbering them sequencially over cards
                indexPortPair.port.PortNumber = (short)(indexPortPair.index + 1);
            }
        }
        #endregion
        #endregion
    }
}
