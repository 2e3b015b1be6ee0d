/*
 * Turns effects rack type enum values into display labels through two extension methods with no
 * shared state. FullDisplayName returns a fixed full label for each listed type, and
 * MenuContextDisplayName returns a shorter label for some types. Any type with no case of its own
 * in MenuContextDisplayName goes on to FullDisplayName, and any type with no case there ends at
 * the enum's ToString. So control runs menu label, then full label, then enum name, and each step
 * only handles what the one before it did not list.
 */
namespace PRIRORA.DisplayUtils
{
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Extension class to contain conversions between EffectsRackType and displayable names.
    /// </summary>
    public static class EffectsRackTypeNames
    {
        /// <summary>
        /// Method to return the full name of the <paramref name="effectsRackType"/>.
        /// </summary>
        /// <param name="effectsRackType">The effects rack type to return the name for.</param>
        /// <returns>The label <paramref name="effectsRackType"/>.</returns>
        public static string FullDisplayName(this NetworkTypes.EffectsRackType effectsRackType)
        {
            // A switch with one return per case; a value with no case of its own reaches the
            // default at the end and gets the enum's own text instead of a hand-written label.
            switch (effectsRackType)
            {
                case EffectsRackType.None:
                    return "None";
                case EffectsRackType.Blank:
                    return "Blank";
                // The G-Flex EQ labels name the filter count, so GFlex32BandEq reads "32-Filter
                // G-Flex EQ" here and "32-Filter" in the menu form below.
                case EffectsRackType.GFlex32BandEq:
                    return "32-Filter G-Flex EQ";
                case EffectsRackType.LeVerb:
                    return "LeVerb";
                case EffectsRackType.DeEsser:
                    return "De-Esser";
                case EffectsRackType.SixteenBandParametricEq:
                    return "10-Band P-EQ";
                case EffectsRackType.FourBandParametricEq:
                    return "6-Band P-EQ";
                case EffectsRackType.Compressor:
                    return "Bus Comp";
                case EffectsRackType.LongEchoDelay:
                    return "Long Echo Delay";
                case EffectsRackType.ShortEchoDelay:
                    return "Short Echo Delay";
                case EffectsRackType.SixTapMultiTapDelay:
                    return "6-Tap MT-Delay";
                case EffectsRackType.FourTapMultiTapDelay:
                    return "4-Tap MT-Delay";
                case EffectsRackType.TwoTapMultiTapDelay:
                    return "2-Tap MT-Delay";
                case EffectsRackType.DynamicEqFourBand:
                    return "4-Band Dyn-EQ";
                case EffectsRackType.DynamicEqTwoBand:
                    return "2-Band Dyn-EQ";
                case EffectsRackType.DynamicEqOneBand:
                    return "1-Band Dyn-EQ";
                case EffectsRackType.FunctionGenerator:
                    return "Function Generator";
                case EffectsRackType.VocalChorus:
                    return "Vocal Chorus";
                case EffectsRackType.GuitarChorus:
                    return "Guitar Chorus";
                case EffectsRackType.StereoChorus:
                    return "Stereo Chorus";
                case EffectsRackType.BandSplitChorus:
                    return "Band-Split Chorus";
                case EffectsRackType.DeNoiser:
                    return "De-Noiser";
                case EffectsRackType.Phaser:
                    return "Classic Phaser";
                case EffectsRackType.ClassicFlanger:
                    return "Classic Flanger";
                case EffectsRackType.EnvelopeFlanger:
                    return "Envelope Flanger";
                case EffectsRackType.BandSplitFlanger:
                    return "Band-Split Flanger";
                case EffectsRackType.PanningFlanger:
                    return "Panning Flanger";
                case EffectsRackType.ListenMicComp:
                    return "Listen Mic Comp";
                case EffectsRackType.PitchShifter:
                    return "Pitch Shifter";
                case EffectsRackType.VHDSaturate:
                    return "VHD Saturator";
                case EffectsRackType.Transient:
                    return "Transient Shaper";
                case EffectsRackType.RTA:
                    return "RTA Analyser";
                case EffectsRackType.Spectralyser:
                    return "Spectra-lyser";
                case EffectsRackType.GatedVerb:
                    return "Gated Verb";
                // The ER-Verb family shares the "ER-Verb" suffix, with ErVerbAll as the bare
                // "ER-Verb" and each other member adding a word in front; MenuContextDisplayName
                // keeps only that front word.
                case EffectsRackType.ErVerbAll:
                    return "ER-Verb";
                case EffectsRackType.ErVerbRecRoom:
                    return "RecRoom ER-Verb";
                case EffectsRackType.ErVerbStadium:
                    return "Stadium ER-Verb";
                case EffectsRackType.ErVerbCathedral:
                    return "Cathedral ER-Verb";
                case EffectsRackType.ErVerbTight:
                    return "Tight ER-Verb";
                case EffectsRackType.ErVerbJazz:
                    return "Ambient ER-Verb";
                case EffectsRackType.PlateVerb:
                    return "Plate Verb";
                case EffectsRackType.SplMeter:
                    return "SPL Meter";
                case EffectsRackType.FourWideAutomix:
                    return "4-Wide Automix";
                case EffectsRackType.EightWideAutomix:
                    return "8-Wide Automix";
                case EffectsRackType.TwelveWideAutomix:
                    return "12-Wide Automix";
                case EffectsRackType.SixteenWideAutomix:
                    return "16-Wide Automix";
                case EffectsRackType.TwentyFourWideAutomix:
                    return "24-Wide Automix";
                case EffectsRackType.ContourEq:
                    return "Contour-EQ";
                case EffectsRackType.MultiBandCompressor:
                    return "Multi-Band Comp";
                case EffectsRackType.Gate:
                    return "Gate";
                case EffectsRackType.DegenVerb:
                    return "Degen Verb";
                // PhaseScope1 and PhaseScope2 fall through to one return, so both show
                // "Phase-Scope" and the label alone cannot tell which type it came from.
                case EffectsRackType.PhaseScope1:
                case EffectsRackType.PhaseScope2:
                    return "Phase-Scope";
                case EffectsRackType.AmpCabinet:
                    return "Amp Cabinet";
                case EffectsRackType.BassAmp:
                    return "Bass Amp";
                case EffectsRackType.TapeEcho:
                    return "Tape Echo";
                case EffectsRackType.GFlex8BandEq:
                    return "8-Filter G-Flex EQ";
                case EffectsRackType.GFlex16BandEq:
                    return "16-Filter G-Flex EQ";
                case EffectsRackType.GFlex24BandEq:
                    return "24-Filter G-Flex EQ";
                case EffectsRackType.PingPongDelay:
                    return "Ping Pong Delay";
                case EffectsRackType.StereoMonitoring:
                    return "Stereo Monitoring";
                case EffectsRackType.MultiFormatMonitoring:
                    return "Multi Format Monitoring";
                case EffectsRackType.BlankBpmTap:
                    return "Auto BPM";
                case EffectsRackType.AllPass:
                    return "All Pass";
                // FunctionGenerator2 returns the same text as FunctionGenerator, so these two
                // types also share one label.
                case EffectsRackType.FunctionGenerator2:
                    return "Function Generator";
                case EffectsRackType.ToneGenerator51:
                    return "5.1 Tone Generator";
                case EffectsRackType.ToneGeneratorStereo:
                    return "Stereo Tone Generator";
                case EffectsRackType.UpMixer:
                    return "Up Mixer";
                case EffectsRackType.DownMixer1:
                    return "1.0 DownMixer";
                case EffectsRackType.DownMixer2:
                    return "2.0 DownMixer";
                case EffectsRackType.SimpleShortDelay:
                    return "Short Simple Delay";
                case EffectsRackType.SimpleLongDelay:
                    return "Long Simple Delay";
                case EffectsRackType.LoudnessMeter_1770:
                    return "Loudness Meter";
                case EffectsRackType.TruePeakMeter:
                    return "True Peak Meter";
                case EffectsRackType.SumNode:
                    return "Summing Module";
                case EffectsRackType.SubmoniX:
                    return "SubmoniX";
                case EffectsRackType.AmbisonicsEncoder:
                    return "Ambisonics Encoder";
                case EffectsRackType.AmbisonicsDecoder:
                    return "Ambisonics Decoder";
                // AmbisonicsDecoder and AmbisonicsDecoderNew differ only by the " v2" suffix; the
                // menu form keeps that difference as "Decoder" and "Decoder v2".
                case EffectsRackType.AmbisonicsDecoderNew:
                    return "Ambisonics Decoder v2";
                case EffectsRackType.AutoPan:
                    return "Auto Pan";
                case EffectsRackType.TransferFunctionAnalyser:
                    return "Transfer Function Analyser";
                case EffectsRackType.Transcoder360:
                    return "360 Transcoder";
                case EffectsRackType.SignalDetector:
                    return "Signal Detector";
                case EffectsRackType.BBC_PPM_Source:
                    return "BBC PPM";
                case EffectsRackType.Binaural3DEncoderS:
                    return "Binaural 3D Encoder - S";
                case EffectsRackType.Binaural3DEncoderM:
                    return "Binaural 3D Encoder - M";
                case EffectsRackType.Binaural3DEncoderL:
                    return "Binaural 3D Encoder - L";
                case EffectsRackType.MatrixMixerS:
                    return "Matrix Mixer - S";
                case EffectsRackType.MatrixMixerL:
                    return "Matrix Mixer - L";
                case EffectsRackType.Blitzer:
                    return "Blitzer";
                case EffectsRackType.Sourcerer:
                    return "Sourcerer";
                case EffectsRackType.LtRtDownMixer:
                    return "Lt Rt DownMixer";
                case EffectsRackType.LtRtDecoder:
                    return "Lt Rt Decoder";
                // The fallback keeps the method total: a defined member without a case shows its
                // member name, and an integer cast to the enum with no matching member shows as
                // its number in decimal text.
                default:
                    return effectsRackType.ToString();
            }
        }

        /// <summary>
        /// Method to return the displayable molecule name of the <paramref name="effectsRackType"/>.
        /// </summary>
        /// <param name="effectsRackType">The effects rack type to return the name for.</param>
        /// <returns>The molecule <paramref name="effectsRackType"/>.</returns>
        public static string MenuContextDisplayName(this EffectsRackType effectsRackType)
        {
            // Returns a short label for types that belong to a family, dropping the family word
            // the menu context does not repeat; for example LongEchoDelay gives "Long" here
            // against "Long Echo Delay" from FullDisplayName.
            switch (effectsRackType)
            {
                case EffectsRackType.GFlex32BandEq:
                    return "32-Filter";
                case EffectsRackType.SixteenBandParametricEq:
                    return "10-Band";
                case EffectsRackType.FourBandParametricEq:
                    return "6-Band";
                case EffectsRackType.Compressor:
                    return "Bus";
                // "Long" and "Short" are returned both for the echo delays and, further down, for
                // SimpleLongDelay and SimpleShortDelay, so the short label is only unique together
                // with its context.
                case EffectsRackType.LongEchoDelay:
                    return "Long";
                case EffectsRackType.ShortEchoDelay:
                    return "Short";
                case EffectsRackType.SixTapMultiTapDelay:
                    return "6-Tap";
                case EffectsRackType.FourTapMultiTapDelay:
                    return "4-Tap";
                case EffectsRackType.TwoTapMultiTapDelay:
                    return "2-Tap";
                case EffectsRackType.DynamicEqFourBand:
                    return "4-Band";
                case EffectsRackType.DynamicEqTwoBand:
                    return "2-Band";
                case EffectsRackType.DynamicEqOneBand:
                    return "1-Band";
                case EffectsRackType.GuitarChorus:
                    return "Guitar";
                // BandSplitChorus and BandSplitFlanger both return "Band-Split", another short
                // label shared by two types.
                case EffectsRackType.BandSplitChorus:
                    return "Band-Split";
                case EffectsRackType.ClassicFlanger:
                    return "Classic";
                case EffectsRackType.EnvelopeFlanger:
                    return "Envelope";
                case EffectsRackType.BandSplitFlanger:
                    return "Band-Split";
                case EffectsRackType.PanningFlanger:
                    return "Panning";
                case EffectsRackType.ListenMicComp:
                    return "Listen Mic";
                // ErVerbAll becomes "All" here although its full label is just "ER-Verb", so the
                // menu form is not always a piece of the full label.
                case EffectsRackType.ErVerbAll:
                    return "All";
                case EffectsRackType.ErVerbRecRoom:
                    return "RecRoom";
                case EffectsRackType.ErVerbStadium:
                    return "Stadium";
                case EffectsRackType.ErVerbCathedral:
                    return "Cathedral";
                case EffectsRackType.ErVerbTight:
                    return "Tight";
                case EffectsRackType.ErVerbJazz:
                    return "Ambient";
                case EffectsRackType.VocalChorus:
                    return "Vocal";
                case EffectsRackType.StereoChorus:
                    return "Stereo";
                case EffectsRackType.MultiBandCompressor:
                    return "Multi-Band";
                // AmpCabinet and BassAmp return the same text FullDisplayName gives, so their
                // output is the same as if they went to the default.
                case EffectsRackType.AmpCabinet:
                    return "Amp Cabinet";
                case EffectsRackType.BassAmp:
                    return "Bass Amp";
                case EffectsRackType.GFlex8BandEq:
                    return "8-Filter";
                case EffectsRackType.GFlex16BandEq:
                    return "16-Filter";
                case EffectsRackType.GFlex24BandEq:
                    return "24-Filter";
                // Only the 4-, 8- and 12-wide automix types map to "Automix"; SixteenWideAutomix
                // and TwentyFourWideAutomix have no case here, so they reach the default and show
                // "16-Wide Automix" and "24-Wide Automix".
                case EffectsRackType.FourWideAutomix:
                    return "Automix";
                case EffectsRackType.EightWideAutomix:
                    return "Automix";
                case EffectsRackType.TwelveWideAutomix:
                    return "Automix";
                case EffectsRackType.SimpleShortDelay:
                    return "Short";
                case EffectsRackType.SimpleLongDelay:
                    return "Long";
                case EffectsRackType.AmbisonicsEncoder:
                    return "Encoder";
                case EffectsRackType.AmbisonicsDecoder:
                    return "Decoder";
                case EffectsRackType.AmbisonicsDecoderNew:
                    return "Decoder v2";
                // Types with no short form reuse the full label, e.g. Gate gives "Gate"; a value
                // unknown to both switches ends at ToString through FullDisplayName's own default.
                default:
                    return FullDisplayName(effectsRackType);
            }
        }
    }
}
