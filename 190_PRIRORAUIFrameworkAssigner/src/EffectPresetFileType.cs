/*
 * Tells preset files that hold an effect rack's parameters apart from ones that hold a whole rack.
 */
namespace PRIRORA.UIFramework.Assigner
{
    public enum EffectPresetFileType
    {
        EffectRackParams,
        WholeRack
    }
}
