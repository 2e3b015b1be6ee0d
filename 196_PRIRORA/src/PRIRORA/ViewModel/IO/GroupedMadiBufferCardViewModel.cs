/*
 * Groups several MADI buffer cards under one number and exposes all their port pairs as one flat,
 * read-only list, plus a display name built from that number.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using PRIRORA.Madi;

namespace PRIRORA.ViewModel.IO
{
    public class GroupedMadiBufferCardViewModel
    {
        private readonly ReadOnlyCollection<PortPairViewModel> portPairs;
        private readonly ushort number;
        private readonly IEnumerable<MadiBufferCardViewModel> madiBufferCards;

        public GroupedMadiBufferCardViewModel(ushort number, IEnumerable<MadiBufferCardViewModel> madiBufferCards)
        {
            this.number = number;
            this.madiBufferCards = madiBufferCards;

            // Port pairs are flattened once, in card order, into a list snapshot; cards or pairs
            // added to the source later do not appear in PortPairs.
            portPairs = new ReadOnlyCollection<PortPairViewModel>(MadiBufferCards.SelectMany(card => card.PortPairs).ToList());
        }

        public ReadOnlyCollection<PortPairViewModel> PortPairs
        {
            get { return portPairs; }
        }

        public ushort Number
        {
            get { return number; }
        }

        public IEnumerable<MadiBufferCardViewModel> MadiBufferCards
        {
            get { return madiBufferCards; }
        }

        public string DisplayName
        {
            get
            {
                // The name is "MADI " followed by whatever host name the helper returns for
                // Number.
                var displayName = new StringBuilder("MADI ");
                displayName.Append(GroupedMadiBufferCardHelper.GetHostName(Number));
                return displayName.ToString();
            }
        }
    }
}
