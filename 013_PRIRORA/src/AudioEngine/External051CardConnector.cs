/*
 * Groups the two 051 card slots, lower and upper, of one Blacklight port and forwards each device
 * status or reset to both, so each card decides from its own position what to show.
 */
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;

namespace AudioEngine
{
    internal class External051CardConnector
    {
        public External051CardConnector(int blacklightPortIndex)
        {
            BlacklightPortIndex = blacklightPortIndex;

            cards = new External051Card[]
            {
                new External051Card(BlacklightPortIndex, CardPosition.Lower),
                new External051Card(BlacklightPortIndex, CardPosition.Upper)
            };
        }

        internal External051Card[] cards;

        public int BlacklightPortIndex { get; }

        public void SetDeviceType(BlacklightDeviceStatus bl)
        {
            foreach (External051Card card in cards)
            {
                card.SetDeviceType(bl);
            }
        }

        internal void ResetCurrentVersion()
        {
            foreach (External051Card card in cards)
            {
                card.ResetCurrentVersion();
            }
        }

        /// <summary>
        /// These values are also cast to int as the function index of each card's assigner
        /// functions, so a port's lower card uses index 1 and its upper card index 2.
        /// </summary>
        internal enum CardPosition
        {
            Lower = 1,
            Upper = 2,
        }
    }
}
