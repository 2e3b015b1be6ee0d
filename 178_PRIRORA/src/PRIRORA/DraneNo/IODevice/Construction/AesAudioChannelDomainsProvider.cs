/*
 * Gives the channels of an AES pair a channel-domains view each, all over one shared parent Io.
 * The constructor looks up the slot at the pair's nested address. If an Io is already there, it
 * reuses that Io, renames it and recovers its components sorted by component address. Otherwise it
 * creates a new audio Io and builds one component per entry of NumbersInPair. GetDomainsProvider
 * then pairs the shared parent with one of those components.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System.Linq;

    using PRIRORA.IONet;
    using PRIRORA.IONet.Domains;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;
    using PRIRORA.TalbeVik.IO;

    /// <summary>
    /// This class provides channel domains for non-semantic AES ports.
    /// </summary>
    public class AesAudioChannelDomainsProvider
    {
        /// <summary>
        /// The parent Io for the whole pair; every provider returned by GetDomainsProvider shares
        /// it.
        /// </summary>
        private readonly Io allComponents;
        /// <summary>
        /// Components indexed by position in the pair: index 0 serves numberInPair 1, index 1
        /// serves numberInPair 2.
        /// </summary>
        private readonly Component[] anySemanticComponents;

        public AesAudioChannelDomainsProvider(Slot slot, uint pairNumber, IoStyle ioStyle, uint summingCount = 1u)
        {
            var io = slot.Address.CreateNested((ushort)pairNumber, ioStyle);
            var namePrefix = AesAudioHelpers.ConvertPairNumberToName(pairNumber);
            // An Io already in the slot at this address is reused rather than created again, and
            // its name is reset to the prefix for this pair number.
            if (slot.Get(io) is Io existingPair)
            {
                this.allComponents = existingPair;
                this.allComponents.Name = namePrefix;
                this.anySemanticComponents =
                    this.allComponents.SubDomains.Cast<Component>().OrderBy(c => c.Address.Component).ToArray();
                // Recovered components are accepted only when exactly two exist; any other count
                // throws ApplicationException.
                if (this.anySemanticComponents.Length != 2)
                {
                    throw new System.ApplicationException(
                        $"Recovered incorrect number of AES audio channel components (got {this.anySemanticComponents.Length}, expected 2).");
                }
            }
            else
            {
                // A new Io carries audio signals and the given summing count, which
                // BuildComponents passes on to each component.
                this.allComponents = new Io(slot, (ushort)pairNumber, ioStyle, namePrefix, Signals.Audio, summingCount);
                this.anySemanticComponents = this.BuildComponents(summingCount);
            }
        }

        private Component[] BuildComponents(uint summingCount)
        {
            return
             AesAudioHelpers.NumbersInPair.Select(n =>
             new Component(this.allComponents, n, AesAudioHelpers.ConvertNumberInPairToName(n), this.allComponents.CarriedSignals, summingCount)).ToArray();
        }

        public IProvidesChannelDomains GetDomainsProvider(int numberInPair)
        {
            // numberInPair is one-based, so 1 selects index 0 and 2 selects index 1; 0, or a
            // number above the array length, throws IndexOutOfRangeException.
            return new PairChannelDomains(this.allComponents, this.anySemanticComponents[numberInPair - 1]);
        }

        /// <summary>
        /// IProvidesChannelDomains wraps a single component and its parent to avoid requiring access to collections.
        /// </summary>
        private class PairChannelDomains : IProvidesChannelDomains
        {
            /// <summary>
            /// Exposes the shared parent together with a one-element Components array that holds
            /// only the chosen channel.
            /// </summary>
            public PairChannelDomains(Io parent, Component component)
            {
                Io = parent;
                Components = new[] { component };
            }

            public Io Io { get; private set; }

            public Component[] Components { get; private set; }
        }
    }
}
