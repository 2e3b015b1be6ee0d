using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// What a decorated (human readable) description of a network item includes; a set of flags.
    /// </summary>
    [Flags]
    public enum DecoratedStringFlags
    {
        None = 0,
        /// <summary>Names rather than bare addresses, where a name is known.</summary>
        NameIfPossible = 1 << 0,
        /// <summary>The network addresses.</summary>
        NetAddresses = 1 << 1,
        /// <summary>Addresses together with the names of their domains.</summary>
        AddressesDescribed = 1 << 2,
        /// <summary>The domain a name lies in.</summary>
        ShowInDomain = 1 << 3,
        /// <summary>The signal carried.</summary>
        Signal = 1 << 4,
        /// <summary>The terminal ports.</summary>
        Port = 1 << 5,
        /// <summary>The identity (run-time ID) of the item.</summary>
        Identity = 1 << 6,
        /// <summary>The hash of the item.</summary>
        Hash = 1 << 7,
        /// <summary>Streams below the item.</summary>
        IncludeChildStreams = 1 << 8,
        /// <summary>Run-time details gathered since the item was made (init time, path).</summary>
        Callback = 1 << 9,
        /// <summary>Leaves out the sub-network formatting of addresses.</summary>
        ExcludeSubnetFormatting = 1 << 10,
        /// <summary>Everything on one line, at length.</summary>
        Verbose = 1 << 11,
        /// <summary>Over several lines.</summary>
        Long = 1 << 12,
        /// <summary>Details beyond the item itself (e.g. the streams of a path).</summary>
        AdditionalInformation = 1 << 13,
        /// <summary>Lists on one line, tab-separated, rather than one item a line.</summary>
        MultilineList = 1 << 14,
        /// <summary>A domain's full name (the names from its host down), with its address (039's trace logs).</summary>
        UseFullNames = 1 << 15,
        /// <summary>
        /// The name of the domain with the name of the device it lies on (its qualified name; 040's
        /// lock-down warnings).
        /// </summary>
        IncludeComponentNameToDeviceNameMapping = 1 << 16,
        /// <summary>
        /// Asks for nothing beyond the plain description (064's status bar reports of routes
        /// that Dante network activity unmade or replaced).
        /// </summary>
        InertForTb = 1 << 17,

        Minimal = NameIfPossible,
        Defaults = NameIfPossible | Signal,
        IncludeAll = NameIfPossible | NetAddresses | AddressesDescribed | ShowInDomain | Signal | Port | Identity
                     | IncludeChildStreams | Callback | Verbose,
    }

    /// <summary>
    /// A network item that describes itself for people, naming the domains it involves.
    /// </summary>
    public interface INetDecoratable
    {
        string ToDecoratedString(DecoratedStringFlags flags = DecoratedStringFlags.Defaults);
    }

    public static class DecoratedStringFlagsExtensions
    {
        /// <summary>True when every bit of <paramref name="flag"/> is set.</summary>
        public static bool HasBitFlag(this DecoratedStringFlags flags, DecoratedStringFlags flag) => (flags & flag) == flag;
    }
}
