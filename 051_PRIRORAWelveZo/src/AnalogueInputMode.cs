
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo
{
    /// <summary>
    ///     Enumerates the input modes supported by analogue input channels.
    /// </summary>
    [OriginalFeature]
    public enum AnalogueInputMode
    {
        /// <summary>
        ///     Microphone input mode.
        /// </summary>
        Mic = 0,

        /// <summary>
        ///     Line input mode.
        /// </summary>
        Line = 1,
    }
}
