/*
 * Byte-valued transport command codes, numbered from 1.
 */
namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Used to define the set of generic transport commands
    /// </summary>
    public enum GenericCommands : byte
    {
        /// <summary>
        /// No member has value 0, so default(GenericCommands) is not a named command.
        /// </summary>
        Stop = 1,
        Pause = 2,
        Play = 3,
        RvsPlay = 4,
        FastFwd = 5,
        FastReverse = 6,
        ProgPlay = 7,
        Jog = 8,
        Shuttle = 9,
        Variplay = 10,
        Locate = 11,
        SetOffset = 12,
        /// <summary>
        /// Numbering jumps from 12 to 14, so no member has value 13.
        /// </summary>
        ChaseOn = 14,
        Unlace = 15,
        Eject = 16,
        RecordOn = 17,
        EditOn = 18,
        EditOff = 19,
        AutoRecord = 20,
        Rehearse = 21,
        Review = 22,
        RecPreset = 23
    }
}
