/*
 * Holds the public display titles and default device names for the sixteen-input and eight-in,
 * eight-out stage box variants, where each compensated variant differs only by a suffix.
 */
namespace PRIRORA.DanteStageBox
{
    /// <summary>
    /// Constants for external reference
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Same text as UncompensatedSixteenInStageBoxTitle, so the two values compare equal.
        /// </summary>
        public const string SixteenInStageBoxTitle = "16 In Dante Stage Box";

        public const string UncompensatedSixteenInStageBoxTitle = "16 In Dante Stage Box";

        public const string CompensatedSixteenInStageBoxTitle = "16 In Dante Stage Box (Compensated)";

        /// <summary>
        /// Same text as UncompensatedEightInOutStageBoxTitle, so the two values compare equal.
        /// </summary>
        public const string EightInOutStageBoxTitle = "8 I/O Dante Stage Box";

        public const string UncompensatedEightInOutStageBoxTitle = "8 I/O Dante Stage Box";

        public const string CompensatedEightInOutStageBoxTitle = "8 I/O Dante Stage Box (Compensated)";
        
        /// <summary>
        /// Each compensated default name is the matching uncompensated name with "-Comp" appended.
        /// </summary>
        public const string UncompensatedEightInOutStageBoxDefaultName = "PRIRORA-NetIO-SBi8o8";
        
        public const string CompensatedEightInOutStageBoxDefaultName = "PRIRORA-NetIO-SBi8o8-Comp";

        public const string UncompensatedSixteenInStageBoxDefaultName = "PRIRORA-NetIO-SBi16";
        
        public const string CompensatedSixteenInStageBoxDefaultName = "PRIRORA-NetIO-SBi16-Comp";
    }
}
