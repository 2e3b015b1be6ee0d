using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The kinds of signal that a connection, protocol or domain carries; a set of flags.
    /// </summary>
    [Flags]
    public enum Signals
    {
        None = 0,
        Audio = 1 << 0,
        Metering = 1 << 1,
        Serial = 1 << 2,
        UDP = 1 << 3,
        /// <summary>Audio over an I2S bus, inside a host.</summary>
        I2SAudio = 1 << 4,
        /// <summary>Audio over AES3, inside a host.</summary>
        AES3Audio = 1 << 5,
        /// <summary>Audio over MADI, inside a host.</summary>
        MADI = 1 << 6,
        /// <summary>MIDI messages.</summary>
        Midi = 1 << 7,
        /// <summary>General purpose inputs and outputs: trigger lines between devices.</summary>
        Gpi = 1 << 8,
        /// <summary>Control and status values of a device (its power supply, fan, temperature; 178).</summary>
        Control = 1 << 9,
        /// <summary>Signals of a virtual card that a device hosts (its diagnostic events; 178).</summary>
        HostedByVirtualCard = 1 << 10,
        /// <summary>Clock (sync) signals carried in a TDM stream (111's MADI channel counts).</summary>
        Clock = 1 << 11,
        /// <summary>Relay contacts of a device (111's MADI channel counts).</summary>
        Relays = 1 << 12,
        /// <summary>
        /// Signals whose logical devices are made one per domain (106's logical devices builder names
        /// it; no domain in the tree carries it yet).
        /// </summary>
        SwitchSplitting = 1 << 13,
        /// <summary>SOE signals, carried over a Blacklight link beside its audio (016's channel counts).</summary>
        SOE = 1 << 14,
        /// <summary>Audio in Dante's own flows between Dante devices (050's streaming resource allocator, 064).</summary>
        Dante = 1 << 15,
        /// <summary>Audio in AES67 streams, which Dante devices can receive (050).</summary>
        Aes67 = 1 << 16,
        /// <summary>Audio as 8-bit PCM in a stream (050).</summary>
        Pcm8 = 1 << 17,
        /// <summary>Audio as 16-bit PCM in a stream (050).</summary>
        Pcm16 = 1 << 18,
        /// <summary>Audio as 24-bit PCM in a stream (050).</summary>
        Pcm24 = 1 << 19,
        /// <summary>
        /// Audio that an IO takes in (one of Input or Destination style, as <see cref="Address.IsDestination"/>
        /// reads it), carried beside <see cref="Audio"/>: 204's logical devices registry marks its input IOs
        /// with it, and 106's logical device view model takes its format and style from the first such IO.
        /// </summary>
        AudioIn = 1 << 20,
        /// <summary>
        /// Every signal but those carried inside a host (I2S, AES3, MADI): the signals a domain
        /// carries to or from other hosts (039's I/O domain lookup).
        /// </summary>
        NotConnectingToLocalHost = Audio | Metering | Serial | UDP | Midi | Gpi | Control | HostedByVirtualCard | Clock | Relays
            | SwitchSplitting | SOE | Dante | Aes67 | Pcm8 | Pcm16 | Pcm24,
    }

    public static class SignalsExtensions
    {
        /// <summary>
        /// The signals that both sets hold.
        /// </summary>
        public static Signals IntersectionWith(this Signals signals, Signals other)
        {
            return signals & other;
        }

        /// <summary>True when every signal of <paramref name="signal"/> is in the set.</summary>
        public static bool HasBitFlag(this Signals signals, Signals signal) => (signals & signal) == signal;
    }
}

namespace PRIRORA.IONet
{
    /// <summary>A domain whose signal is summed from (or split to) several others.</summary>
    public interface ISumsSignals
    {
        uint SummingCount { get; }
    }

    /// <summary>A domain that carries signals (an IO or a component).</summary>
    public interface ICarriesSignals
    {
        Signals CarriedSignals { get; }
    }
}
