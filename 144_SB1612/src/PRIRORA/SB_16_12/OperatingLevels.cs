using PRIRORA.SB_16_12.Annotations;

namespace PRIRORA.SB_16_12
{
    /// <summary>
    /// The operating levels the SB 16.12 offers (the set its OperatingLevel parameter carries), as its view models
    /// (145) list them.
    /// </summary>
    public static class OperatingLevels
    {
        /// <summary>A fresh copy on each read.</summary>
        public static int[] Values => new OperatingLevelsAttribute().Ints;
    }
}
