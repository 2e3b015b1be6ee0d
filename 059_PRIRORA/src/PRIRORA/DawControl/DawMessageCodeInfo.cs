namespace PRIRORA.DawControl
{
    /// <summary>
    /// One entry of a Mackie Control code table: the MIDI note number of a message and whether the
    /// DAW sends its lamp state back (null for messages that are only received or never sent).
    /// </summary>
    public class DawMessageCodeInfo
    {
        public DawMessageCodeInfo(int messageCode, bool? tallyExpected)
        {
            MessageCode = messageCode;
            TallyExpected = tallyExpected;
        }

        public int MessageCode { get; }

        public bool? TallyExpected { get; }
    }
}
