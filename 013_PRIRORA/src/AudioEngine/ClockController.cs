/*
 * Holds clock settings and reported clock state, and translates between the SyncSource enum and
 * the integer clock-source codes used on the DSP side. ClockStateMachine keeps six integer
 * settings that start unset, each with its own Has check. ClockLayout keeps nullable observed
 * values for one redundancy rank. SyncSourceHelpers holds two fixed tables, one per direction,
 * which its Try methods look up.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;

namespace AudioEngine
{
    internal class ClockStateMachine
    {
        /// <summary>
        /// Do not use 0 as a value because it represents "Null".
        /// </summary>
        private const int UninitializedValue = -1;
        /// <summary>
        /// Every setting starts at the sentinel, so each Has property is false until its setter
        /// runs. Assigning -1 later makes that setting read as unset again, while 0 counts as set.
        /// </summary>
        private int _clockSource = UninitializedValue;
        private int _clockMadiInput = UninitializedValue;
        private int _clockBlacklightInput = UninitializedValue;
        private int _clockOcpInput = UninitializedValue;
        private int _clockVideoFormat = UninitializedValue;
        private int _madiOnBlacklightInput = UninitializedValue;

        public ClockStateMachine() { }

        public int ClockSource { get { return _clockSource; } set { _clockSource = value; } }
        public int ClockMadiInput { get { return _clockMadiInput; } set { _clockMadiInput = value; } }
        public int ClockBlacklightInput { get { return _clockBlacklightInput; } set { _clockBlacklightInput = value; } }
        public int ClockOcpInput { get { return _clockOcpInput; } set { _clockOcpInput = value; } }
        public int ClockVideoFormat { get { return _clockVideoFormat; } set { _clockVideoFormat = value; } }
        public int MadiOnBlacklightInput { get { return _madiOnBlacklightInput; } set { _madiOnBlacklightInput = value; } }

        /// <summary>
        /// The Has properties compare against the sentinel only, so any other value, including
        /// other negative numbers, reads as present.
        /// </summary>
        public bool HasClockSource { get { return !(ClockSource == UninitializedValue); } }
        public bool HasClockMadiInput { get { return !(ClockMadiInput == UninitializedValue); } }
        public bool HasClockBlacklightInput { get { return !(ClockBlacklightInput == UninitializedValue); } }
        public bool HasClockOcpInput { get { return !(ClockOcpInput == UninitializedValue); } }
        public bool HasClockVideoFormat { get { return !(ClockVideoFormat == UninitializedValue); } }
        public bool HasMadiOnBlacklightInput { get { return !(MadiOnBlacklightInput == UninitializedValue); } }
    }

    internal class ClockLayout
    {
        /// <summary>
        /// The rank is fixed at construction, so a layout always describes one rank. The other
        /// values stay null until assigned, which keeps "not reported" apart from zero.
        /// </summary>
        private readonly RedundancyRank _redundancyRank;
        private int? _actualClockSource;
        private int? _actualClockInput;
        private uint? _actualClockSubInput;
        private double? _actualSampleRate;

        public ClockLayout(RedundancyRank redundancyRank)
        {
            _redundancyRank = redundancyRank;
        }

        public RedundancyRank RedundancyRank { get { return _redundancyRank; } }
        public int? ActualClockSource { get { return _actualClockSource; } set { _actualClockSource = value; } }
        public int? ActualClockInput { get { return _actualClockInput; } set { _actualClockInput = value; } }
        public uint? ActualClockSubInput { get { return _actualClockSubInput; } set { _actualClockSubInput = value; } }
        public double? ActualSampleRate { get { return _actualSampleRate; } set { _actualSampleRate = value; } }
    }

    internal static class SyncSourceHelpers
    {
        /// <summary>
        /// These are the integer codes on the DSP side; 9 is not assigned, so TryConvertFromDsp(9,
        /// ...) returns false.
        /// </summary>
        public const int DspClockSourceInternal = 0;
        public const int DspClockSourceWordClock = 1;
        public const int DspClockSourceMadi = 2;
        public const int DspClockSourceBlacklight = 3;
        public const int DspClockSourceOcp = 4;
        public const int DspClockSourceVideo = 5;
        public const int DspClockSourceMadiOnBlacklight = 6;
        public const int DspClockSourceDante = 7;
        public const int DspClockSourceAes = 8;
        public const int DspClockSourceExternal = 10;

        /// <summary>
        /// This table must stay the exact inverse of s_fromDspClockSource, because a pair added to
        /// only one table makes conversion fail in one direction. Both hold the same ten pairs.
        /// </summary>
        private static readonly Dictionary<SyncSource, int> s_toDspClockSource = new Dictionary<SyncSource, int>
        {
            { SyncSource.Int, DspClockSourceInternal },
            { SyncSource.Wordclock, DspClockSourceWordClock },
            { SyncSource.Madi, DspClockSourceMadi },
            { SyncSource.Blii, DspClockSourceBlacklight },
            { SyncSource.Ocp, DspClockSourceOcp },
            { SyncSource.Video, DspClockSourceVideo },
            { SyncSource.BliiMadi, DspClockSourceMadiOnBlacklight },
            { SyncSource.AES, DspClockSourceAes },
            { SyncSource.Dante, DspClockSourceDante },
            { SyncSource.External, DspClockSourceExternal },
        };

        private static readonly Dictionary<int, SyncSource> s_fromDspClockSource = new Dictionary<int, SyncSource>
        {
            { DspClockSourceInternal, SyncSource.Int },
            { DspClockSourceWordClock, SyncSource.Wordclock },
            { DspClockSourceMadi, SyncSource.Madi },
            { DspClockSourceBlacklight, SyncSource.Blii },
            { DspClockSourceOcp, SyncSource.Ocp },
            { DspClockSourceVideo, SyncSource.Video },
            { DspClockSourceMadiOnBlacklight, SyncSource.BliiMadi },
            { DspClockSourceAes, SyncSource.AES },
            { DspClockSourceDante, SyncSource.Dante },
            { DspClockSourceExternal, SyncSource.External },
        };

        /// <summary>
        /// On a miss the out value is 0, the same as DspClockSourceInternal, so the returned bool
        /// must be checked before the value is used.
        /// </summary>
        public static bool TryConvertToDsp(this SyncSource syncSource, out int dspClockSource)
        {
            return s_toDspClockSource.TryGetValue(syncSource, out dspClockSource);
        }

        /// <summary>
        /// On a miss syncSource is the enum's default, so callers must rely on the returned bool;
        /// for example, code 11 returns false.
        /// </summary>
        public static bool TryConvertFromDsp(int dspClockSource, out SyncSource syncSource)
        {
            return s_fromDspClockSource.TryGetValue(dspClockSource, out syncSource);
        }
    }
}
