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
