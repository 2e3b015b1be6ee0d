using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// DAW Label function that uses MIDI Sysex to get values from DAW to LCD aliases, and organises
    /// the values so that multiple labels can be driven by different messages from the same
    /// desk/DAW combination, so instead of 8 single-column labels, you just need 1
    /// </summary>
    /// <remarks>Multi-Label functions cannot send values - values are one-way only, from the DAW
    /// to the displays.
    /// </remarks>
    public class MultiLabelDawAssignerFunction : LabelDawAssignerFunction
    {
        #region Fields
        private readonly Dictionary<DawControlMessage, int> m_DawControlMessages =
            new Dictionary<DawControlMessage, int>();

        #endregion // Fields

        #region Constructor
        /// <summary>
        /// An empty message list throws at index 0. The full label length is the count times the
        /// individual length, for example 8 messages x 7 = 56 characters.
        /// </summary>
        public MultiLabelDawAssignerFunction(FunctionId functionId, string[] legends,
            IReadOnlyList<DawControlMessage> dawControlMessages, int individualLabelLength,
            DisplayAs displayAs = DisplayAs.NumericInput)
            : base(functionId, legends, dawControlMessages[0],
                individualLabelLength * dawControlMessages.Count, displayAs)
        {
            // We have already registered this message in the base class, so just add the position
            m_DawControlMessages.Add(dawControlMessages[0], 0);

            // Message n writes at n x individualLabelLength; for example, with a length of 7,
            // message 2 writes at 14.
            for (int n = 1; n < dawControlMessages.Count; ++n)
            {
                DawControlMessage currentMessage = dawControlMessages[n];
                // Map the message to the location in the string that the data must be written to
                m_DawControlMessages.Add(currentMessage, n * individualLabelLength);

                AddAdditionalMessageHandler(dawControlMessages[n], s_sendsToDaw, s_receivesFromDaw);
            }
        }
        #endregion // Constructor

        /// <summary>
        /// If we are storing several Daw Control message values in a single label, then we need
        /// to write them to different locations in the string.
        /// </summary>
        /// <param name="dawControlMessage">The daw control message we are handling</param>
        /// <returns>The string location to write the given control message value to</returns>
        protected override int GetStringWriteIndexForMessage(DawControlMessage dawControlMessage)
        {
            // An unknown message falls back to index 0 after the trace and assert.
            if (!m_DawControlMessages.TryGetValue(dawControlMessage, out var messageType))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetStringWriteIndexForMessage has no index for {0} in function {1}",
                    dawControlMessage, this.Id);
                PriroraAssert.Assert(false);
            }
            return messageType;
        }
    }
}
