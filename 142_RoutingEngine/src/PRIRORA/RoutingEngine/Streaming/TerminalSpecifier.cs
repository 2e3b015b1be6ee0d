using System;
using System.Text;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;

namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>Class defining a terminal by using its id and slot number. Along with communication protocol and address</summary>
    public sealed class TerminalSpecifier : IEquatable<TerminalSpecifier>, INetDecoratable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalSpecifier" /> class.
        /// </summary>
        /// <param name="terminal">The terminal.</param>
        /// <param name="slotNumber">The slot number.</param>
        /// <param name="protocol">The protocol.</param>
        /// <param name="address">The address.</param>
        public TerminalSpecifier(Terminal terminal, short slotNumber, CommunicationsProtocol protocol,
            Address address)
        {
            Terminal = terminal;
            SlotNumber = slotNumber;
            Protocol = protocol;
            Address = address;
        }

        /// <summary>
        ///     Gets the terminal of this profile.
        /// </summary>
        public Terminal Terminal { get; private set; }

        /// <summary>
        ///     Gets the slot number of this profile.
        /// </summary>
        public short SlotNumber { get; private set; }

        /// <summary>
        ///     Gets the communication protocol of this profile.
        /// </summary>
        public CommunicationsProtocol Protocol { get; private set; }

        /// <summary>
        ///     Gets the address of this profile.
        /// </summary>
        public Address Address { get; private set; }

        /// <inheritdoc />
        public bool Equals(TerminalSpecifier other)
        {
            // Address takes part in equality but not in ToString, so two specifiers that print the
            // same can still be unequal.
            return other != null && Terminal.Equals(other.Terminal) && SlotNumber == other.SlotNumber &&
                   Protocol == other.Protocol && Address.Equals(other.Address);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as TerminalSpecifier);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hash mixes the same four fields that Equals compares, so equal specifiers hash
            // alike. The multiply-xor step may overflow, and unchecked lets it wrap instead of
            // throwing.
            unchecked
            {
                int hashCode = Terminal.GetHashCode();
                hashCode = (hashCode * 397) ^ SlotNumber.GetHashCode();
                hashCode = (hashCode * 397) ^ Protocol.GetHashCode();
                hashCode = (hashCode * 397) ^ Address.GetHashCode();
                return hashCode;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Address is left out of this text, so log lines alone cannot tell apart specifiers
            // that differ only by address.
            return new StringBuilder("[").Append(Terminal).Append("][").Append(SlotNumber).Append("][")
                .Append(Protocol).Append("]").ToString();
        }

        /// <inheritdoc />
        public string ToDecoratedString(DecoratedStringFlags flags)
        {
            return $"{Terminal.ToDecoratedString(flags)}[{SlotNumber}][{Protocol}]";
        }
    }
}
