using PRIRORA.DanteStageBox.Annotations;

namespace PRIRORA.DanteStageBox
{
    /// <summary>
    /// The operating levels a stage box offers (the set its OperatingLevel parameter carries), as the stage box view
    /// models (058) list them.
    /// </summary>
    public static class OperatingLevels
    {
        /// <summary>A fresh copy on each read.</summary>
        public static int[] Values => new OperatingLevelsAttribute().Ints;
    }
}
