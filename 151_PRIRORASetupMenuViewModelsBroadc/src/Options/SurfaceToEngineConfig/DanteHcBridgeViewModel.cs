/*
 * Models one bridge box at a position, holding at most CardsPerBridgeDevice cards. Callers add
 * cards one at a time through AddCard. AddCard traces an error and ignores any card past the
 * limit, so the collection never grows beyond two. The box number and position are set once in the
 * constructor and raise change notifications.
 */
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using System.Collections.ObjectModel;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig
{
    public class DanteHcBridgeViewModel : UIFramework.ViewModel
    {
        private static readonly SeverityTraceSource s_danteBridgeTrace = new SeverityTraceSource("DanteHcBridgeViewModel");

        /// <summary>
        /// The cap AddCard checks before each add; a third card is refused.
        /// </summary>
        private const int CardsPerBridgeDevice = 2;

        private int m_position;
        private int m_bridgeBoxNumber;
        private readonly ObservableCollection<CardViewModel> m_cards;

        public DanteHcBridgeViewModel(int bridgeBoxNumber, int position)
        {
            BridgeBoxNumber = bridgeBoxNumber;
            Position = position;
            m_cards = new ObservableCollection<CardViewModel>();
        }

        public ObservableCollection<CardViewModel> Cards
        {
            get { return m_cards; }
        }

        public int BridgeBoxNumber
        {
            get => m_bridgeBoxNumber;
            private set
            {
                m_bridgeBoxNumber = value;
                OnPropertyChanged(nameof(BridgeBoxNumber));
            }
        }

        public int Position
        {
            get => m_position;
            private set
            {
                m_position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        /// <summary>
        /// When two cards are already held, the card is dropped and only an error trace records it.
        /// No exception is thrown, so the caller cannot tell the add failed. Duplicate cards are
        /// not checked.
        /// </summary>
        public void AddCard(CardViewModel cardViewModel)
        {
            if (Cards.Count() == CardsPerBridgeDevice)
            {
                s_danteBridgeTrace.TraceEvent(TraceEventType.Error, 0, "Incorrect device configuration. Trying to add more cards than allowed per Bridge device.");
                return;
            }

            Cards.Add(cardViewModel);
        }
    }
}
