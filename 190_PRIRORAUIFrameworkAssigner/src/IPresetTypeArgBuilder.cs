/*
 * Supplies the preset command argument for the current preset type and a templates directory name.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public interface IPresetTypeArgBuilder
    {
        PresetCommandArg GetCurrentPresetTypeArgs();
        string GetTemplatesDirName();
    }
}
