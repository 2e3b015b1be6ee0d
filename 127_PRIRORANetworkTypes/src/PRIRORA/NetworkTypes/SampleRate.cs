namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum SampleRate
    {
        None,
        Rate32KHZ,
        Rate38_4KHZ,
        Rate44_1KHZ,
        Rate48KHZ,
        Rate64KHZ,
        Rate88_2KHZ,
        Rate96KHZ,
        Rate176_4KHZ,
        Rate192KHZ,
        /// <summary>No rate of its own: a device driver set to AUTO takes its network host's rate.</summary>
        AUTO,
        Hz44100 = Rate44_1KHZ,
        _48k = Rate48KHZ,
        // No rate yet (179's device sample rate function before a device is known).
        NONE = None,
        SampleRate_352800Hz = AUTO + 1,
        SampleRate_384000Hz = AUTO + 2,
        // A device that has not reported its rate yet (030's sample rate function).
        Unknown = None,
        // The rate at which a D64 (086's view model) has only half its AES pairs enabled.
        Four = SampleRate_384000Hz + 1,
        // The setup menu's device capabilities text (151): the text of any rate without one of its own (Default), and
        // the D64's at the rate where it has half its AES pairs (DoubleRate).
        Default = Four + 1,
        DoubleRate = Four,
    }

    public static class SampleRateHelper
    {
        /// <summary>
        /// The sample rate of a rate in hertz (e.g. a Dante device's or an SDP stream's), or null for
        /// a rate that is none of them.
        /// </summary>
        public static SampleRate? ConvertToSampleRate(uint rateInHertz)
        {
            foreach (SampleRate sampleRate in System.Enum.GetValues(typeof(SampleRate)))
            {
                if (sampleRate != SampleRate.None && sampleRate != SampleRate.AUTO && sampleRate.Rate() == rateInHertz)
                    return sampleRate;
            }
            return null;
        }

        /// <summary>The rate in Hz, e.g. 44100 for Rate44_1KHZ; 0 for None.</summary>
        public static double Rate(this SampleRate sampleRate)
        {
            switch (sampleRate)
            {
                case SampleRate.Rate32KHZ: return 32000;
                case SampleRate.Rate38_4KHZ: return 38400;
                case SampleRate.Rate44_1KHZ: return 44100;
                case SampleRate.Rate48KHZ: return 48000;
                case SampleRate.Rate64KHZ: return 64000;
                case SampleRate.Rate88_2KHZ: return 88200;
                case SampleRate.Rate96KHZ: return 96000;
                case SampleRate.Rate176_4KHZ: return 176400;
                case SampleRate.Rate192KHZ: return 192000;
                default: return 0;
            }
        }
    }
}
