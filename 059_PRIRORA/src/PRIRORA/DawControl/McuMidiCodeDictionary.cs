using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public abstract class McuMidiCodeDictionary
    {
        #region Fields
        public const int InvalidMcuCode = int.MaxValue;
        private readonly Dictionary<DawControlMessage, DawMessageCodeInfo> messageToMidiNoteOnCodes;
        #endregion

        #region Construction
        protected McuMidiCodeDictionary(Dictionary<DawControlMessage, DawMessageCodeInfo> messageToMidiNoteOn)
        {
            PriroraAssert.Assert(messageToMidiNoteOn != null);
            // The reference is kept, not copied, so later changes to the caller's table show
            // through.
            messageToMidiNoteOnCodes = messageToMidiNoteOn;
        }
        #endregion

        #region Implementation
        /// <summary>
        /// A message missing from the table gives null, not InvalidMcuCode.
        /// </summary>
        public DawMessageCodeInfo McuMidiNoteOnCode(DawControlMessage message)
        {
            if (messageToMidiNoteOnCodes.TryGetValue(message, out DawMessageCodeInfo result)) { return result; }
            else { return null; }
        }
        #endregion
    }
}
