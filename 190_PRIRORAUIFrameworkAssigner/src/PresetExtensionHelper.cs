using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// The file extension of a preset file, by the kind of preset it holds (PresetsBrowserViewModel appends it to a
    /// saved preset's name and checks names against it). A whole rack's presets are ".fxrackpre" files (the browser's
    /// rack filter, EffectsPresetsArgBuilder), kept under "FXRackPresets"; a slot's are ".fxpre" files, kept under
    /// "FXPresets"; a path's (PathPresetsArgBuilder, the channel details' presets) are ".pathpre" files, kept under
    /// "PathPresets".
    /// </summary>
    public static class PresetExtensionHelper
    {
        public static string GetFileExtFromPresetData(PresetCommandArg presetData)
        {
            switch (presetData.DataType)
            {
                case PresetDataType.EffectsRack: return ".fxrackpre";
                case PresetDataType.EffectSlot: return ".fxpre";
                case PresetDataType.PathDynamics: return ".pathpre";
                default: throw new ArgumentOutOfRangeException(nameof(presetData), presetData.DataType, "No preset file extension for this preset type");
            }
        }
    }
}
