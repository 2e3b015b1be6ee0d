namespace PRIRORA.DisplayUtils.DisplayStrings
{
    /// <summary>
    /// Provides APIs for displaying Name/Value pairs in various widths
    /// </summary>
    public interface IRepresentsNameValue
    {
        /// <summary>
        /// Long name, expected to be displayed in space like a UI for an AAX plugin
        /// </summary>
        string LongName { get; }

        /// <summary>
        /// Short name, expected to be displayed in smaller spaces like AAX successes meter/encoder faceplate
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// May be the unit or anything else that can be encapsulated with the value, e.g. dB, kHz.
        /// </summary>
        string FormatComponent { get; }
    }
}
