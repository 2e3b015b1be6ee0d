using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils.Images
{
    /// <summary>
    /// The banner image of each FX rack type, as a path relative to the Fx image folder, beside the
    /// meter tables in FxImageArrays.cs. An empty path, as for the meters, means the rack has no
    /// image; a rack type that is not listed has none either.
    /// </summary>
    public static class FxImageBanners
    {
        public static Dictionary<EffectsRackType, string> UriDictionary { get; private set; } = new Dictionary<EffectsRackType, string>
        {
            { EffectsRackType.EffectsRackNone, "" },
            { EffectsRackType.Eyeconix, "" },
        };
    }

    /// <summary>
    /// The icon image of each FX rack type, relative to the Fx image folder, as for
    /// <see cref="FxImageBanners"/>.
    /// </summary>
    public static class FxImageIcons
    {
        public static Dictionary<EffectsRackType, string> UriDictionary { get; private set; } = new Dictionary<EffectsRackType, string>
        {
            { EffectsRackType.EffectsRackNone, "" },
            { EffectsRackType.Eyeconix, "" },
        };
    }

    /// <summary>
    /// The small-screen banner image of each FX rack type, relative to the Fx image folder, as for
    /// <see cref="FxImageBanners"/>.
    /// </summary>
    public static class FxSmallScreenImageBanners
    {
        public static Dictionary<EffectsRackType, string> UriDictionary { get; private set; } = new Dictionary<EffectsRackType, string>
        {
            { EffectsRackType.EffectsRackNone, "" },
            { EffectsRackType.Eyeconix, "" },
        };
    }
}
