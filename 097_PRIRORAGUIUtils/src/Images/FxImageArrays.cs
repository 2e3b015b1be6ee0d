/*
 * Lookup tables mapping each effects rack type to the relative paths of its meter images, one
 * table for each combination of LED state and layer, in a full-size set and a small-screen set.
 * The VU meter converter picks a table from the bound status, part and image type, then resolves
 * the path against the Fx image root. An empty string stands for no image: the converter returns
 * UnsetValue for it, as it does for a rack type with no entry.
 */
using System.Collections.Generic;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils.Images
{
    /// <summary>
    /// Dictionary to match each FX type with an Image URI 
    /// </summary>
    public static class FxSmallScreenMeters
    {
        /// <summary>
        /// Filled once by the static constructor before first use; the setters are private, so only
        /// that constructor assigns these tables.
        /// </summary>
        public static Dictionary<EffectsRackType, string> UriSCMeterOnBackgroundDictionary { get; private set; }
        public static Dictionary<EffectsRackType, string> UriSCMeterOnForegroundDictionary { get; private set; }
        public static Dictionary<EffectsRackType, string> UriSCMeterOffBackgroundDictionary { get; private set; }
        public static Dictionary<EffectsRackType, string> UriSCMeterOffForegroundDictionary { get; private set; }

        /// <summary>
        /// Keys must be unique: a repeated rack type in an initialiser throws ArgumentException,
        /// which in a static constructor surfaces as TypeInitializationException on first access.
        /// </summary>
        static FxSmallScreenMeters()
        {
            // Paths are relative and backslash-separated; the converter sees them as non-absolute
            // URIs and joins them to the Fx root, so they must stay relative and lie under that
            // directory.
            UriSCMeterOnBackgroundDictionary  = new Dictionary<EffectsRackType, string>
            {
                { EffectsRackType.EffectsRackNone,  "" },
                { EffectsRackType.Eyeconix,  "" },
                { EffectsRackType.SL8082GChannelStrip,  @"Dynamics\BusCompressor\SS57_BusComp_Meter1_BG.png" },
            };

            // Same keys as the background table above, giving the foreground layer of the same
            // meter state.
            UriSCMeterOnForegroundDictionary = new Dictionary<EffectsRackType, string>
            {
                { EffectsRackType.EffectsRackNone,  "" },
                { EffectsRackType.Eyeconix, "" },
                { EffectsRackType.SL8082GChannelStrip,  @"Dynamics\BusCompressor\SS57_BusComp_Meter1_FG.png" },
            };

            UriSCMeterOffBackgroundDictionary = new Dictionary<EffectsRackType, string>
            {
                { EffectsRackType.EffectsRackNone,  "" },
                { EffectsRackType.Eyeconix, "" },
                { EffectsRackType.SL8082GChannelStrip,  @"Dynamics\BusCompressor\SS57_BusComp_Meter0_BG.png" },
            };

            UriSCMeterOffForegroundDictionary = new Dictionary<EffectsRackType, string>
            {
                { EffectsRackType.EffectsRackNone,  "" },
                { EffectsRackType.Eyeconix,  "" },
                { EffectsRackType.SL8082GChannelStrip,  @"Dynamics\BusCompressor\SS57_BusComp_Meter0_FG.png" },
            };

        }
    }

    public static class FxImageMeters
    {
        public static Dictionary<EffectsRackType, string> UriMeterOnBackgroundDictionary { get; private set; }
        public static Dictionary<EffectsRackType, string> UriMeterOnForegroundDictionary { get; private set; }
        public static Dictionary<EffectsRackType, string> UriMeterOffBackgroundDictionary { get; private set; }
        public static Dictionary<EffectsRackType, string> UriMeterOffForegroundDictionary { get; private set; }

        static FxImageMeters()
        {
            // Same layout as the small-screen tables, read by the same converter branch when the
            // image type is Meter rather than SmallScreenMeter.
            UriMeterOnBackgroundDictionary  = new Dictionary<EffectsRackType, string>
            {
                { EffectsRackType.EffectsRackNone,  "" },
                { EffectsRackType.Eyeconix , "" },
                { EffectsRackType.SL8082GChannelStrip ,  @"Dynamics\BusCompressor\BusComp_Meter1_BG.png" },
            };

            UriMeterOnForegroundDictionary = new Dictionary<EffectsRackType, string>
            {
                { EffectsRackType.EffectsRackNone , "" },
                { EffectsRackType.Eyeconix , "" },
                { EffectsRackType.SL8082GChannelStrip,  @"Dynamics\BusCompressor\BusComp_Meter1_FG.png"},
            };

            UriMeterOffBackgroundDictionary = new Dictionary<EffectsRackType,string >
            {
                { EffectsRackType.EffectsRackNone ,  "" },
                { EffectsRackType.Eyeconix , "" },
                { EffectsRackType.SL8082GChannelStrip,  @"Dynamics\BusCompressor\BusComp_Meter0_BG.png"},
            };

            UriMeterOffForegroundDictionary = new Dictionary<EffectsRackType, string>
            {
                { EffectsRackType.EffectsRackNone,  "" },
                { EffectsRackType.Eyeconix, "" },
                { EffectsRackType.SL8082GChannelStrip,  @"Dynamics\BusCompressor\BusComp_Meter0_FG.png"},
            };
        }
    }
}
