/*
 * Lists speaker channel layouts and gives each one a Description attribute that holds its label,
 * such as "5.1" or "7.1.4". Some layouts also carry HasTopSpeakers or HasSideSpeakers marks, for
 * example 5.1.2 and 7.1.4.
 */
using System.ComponentModel;

namespace PRIRORA.DisplayUtils
{
    public enum ChannelModes
    {
        [Description("")]
        None,
        /// <summary>
        /// Mono is fixed at 1, so every later member counts up from it, with Stereo as 2 and
        /// ThirtyTwoWide as 16. None still has the value 0.
        /// </summary>
        [Description("Mono")]
        Mono = 1,
        [Description("Stereo")]
        Stereo,
        [Description("LCR")]
        LCR,
        [Description("4.0")]
        FourNought,
        [Description("5.1")]
        FiveOne,
        /// <summary>
        /// SevenOne carries the side-speaker mark, but FiveOne does not.
        /// </summary>
        [Description("7.1"), HasSideSpeakers(true)]
        SevenOne,
        [Description("5.1.2"), HasTopSpeakers(true)]
        FiveOneTwo,
        [Description("5.1.4"), HasTopSpeakers(true)]
        FiveOneFour,
        [Description("7.1.2"), HasTopSpeakers(true), HasSideSpeakers(true)]
        SevenOneTwo,
        [Description("7.1.4"), HasTopSpeakers(true), HasSideSpeakers(true)]
        SevenOneFour,
        [Description("4.0.4"), HasTopSpeakers(true)]
        FourZeroFour,
        [Description("4-Wide")]
        FourWide,
        [Description("8-Wide")]
        EightWide,
        [Description("12-Wide")]
        TwelveWide,
        [Description("16-Wide")]
        SixteenWide,
        [Description("24-Wide")]
        TwentyfourWide,
        [Description("32-Wide")]
        ThirtyTwoWide
    }
}
