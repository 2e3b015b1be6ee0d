using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Label function that uses MIDI Sysex to get values from DAW to LCD aliases
    /// </summary>
    /// <remarks>Label functions cannot send values - values are one-way only, from the DAW to
    /// the displays.
    /// </remarks>
    public class LabelDawAssignerFunction : DawAssignerFunction
    {
        #region Fields
        /// <summary>
        /// This always holds m_DataLength characters, padded with spaces; ProcessDawInput relies on
        /// that length.
        /// </summary>
        private string m_Data;
        private readonly int m_DataLength;
        private readonly bool m_DoStripTrailingSpaces;

        protected static readonly bool s_sendsToDaw = false;
        protected static readonly bool s_receivesFromDaw = true;

        /// <summary>Initial value for <see cref="Data"/></summary>
        private static readonly string s_defaultValue = String.Empty;
        #endregion // Fields

        #region Properties
        private string Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
        #endregion // Properties

        #region Constructors

        public LabelDawAssignerFunction(FunctionId functionId, string[] legends,
            DawControlMessage dawControlMessage, int labelLength,
            DisplayAs displayAs = DisplayAs.NumericInput, bool stripTrailingSpaces = false)
            : base(functionId, legends, displayAs, dawControlMessage, s_sendsToDaw, s_receivesFromDaw)
        {
            m_DataLength = labelLength;
            m_DoStripTrailingSpaces = stripTrailingSpaces;
            // The blank buffer is built first, so that partial writes at an offset keep space
            // padding around them.
            RebuildFunction();
        }
        #endregion // Constructors

        private void RebuildFunction()
        {
            Data = new string(' ', m_DataLength);
        }

        #region ResetToDefaultValue
        public override void ResetToDefaultValue()
        {
            // The buffer is cleared before the base reset, so that any DAW input after it starts
            // from blanks.
            RebuildFunction();
            base.ResetToDefaultValue();
        }
        #endregion // ResetToDefaultValue

        #region GetDefaultValue
        protected override ValueEventArgs GetDefaultValue()
        {
            // This is an empty string, while the internal buffer stays full of spaces.
            return GetDisplayValue(s_defaultValue);
        }
        #endregion // GetDefaultValue

        /// <summary>
        /// If we are storing several Daw Control message values in a single label, then we need
        /// to write them to different locations in the string. This virtual function allows us to
        /// map a given Daw Control message to a string start location (defaults to 0).
        /// </summary>
        /// <param name="dawControlMessage">The daw control message we are handling</param>
        /// <returns>The string location to write the given control message value to</returns>
        protected virtual int GetStringWriteIndexForMessage(DawControlMessage dawControlMessage)
        {
            return 0;
        }

        #region ProcessDawInput
        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            if (valueToProcess is StringDawControlValue v)
            {
                string s = v.Value;
                int nNewStringLength = s.Length;

                string existingText = Data;
                int existingTextLength = existingText.Length;

                // Find the place to write this message part
                int writeIndex = GetStringWriteIndexForMessage(dawControlMessage);

                // If the length has drifted, the new value is thrown away and the buffer is
                // cleared; the blank text is still sent.
                if (existingTextLength == m_DataLength)
                {
                    StringBuilder stringBuilder = new StringBuilder();

                    // Write the existing data before the area we are overwriting
                    if (writeIndex > 0)
                    {
                        // For example, with a length of 12, writing "abc" at 4 keeps characters
                        // 0-3, then puts "abc" at 4-6, then keeps 7-11.
                        stringBuilder.Append(existingText.Substring(0, Math.Min(writeIndex, existingTextLength)));
                    }

                    // Overwrite the area with our new data
                    stringBuilder.Append(s);

                    // Write the other existing data after the area we are overwriting
                    if (writeIndex + nNewStringLength < existingTextLength)
                    {
                        // If the new text runs past the end, nothing from the tail is kept.
                        stringBuilder.Append(existingText.Substring(writeIndex + nNewStringLength));
                    }

                    // Update our local variable
                    // NB If the write position was beyond the end of the existing text,
                    // padding with spaces has already been done by being the initial content
                    // of Data
                    Data = stringBuilder.ToString(0, m_DataLength);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "ProcessDawInput found current text length {0} but should be {1} for {2}.",
                        existingText.Length, m_DataLength, this);
                    RebuildFunction();
                }

                // Stripping only changes what is sent; the stored buffer keeps its padding.
                string valueToDisplay = m_DoStripTrailingSpaces ? Data.TrimEnd(' ') : Data;

                SendToDisplays(GetDisplayValue(valueToDisplay));
                return;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0,
                "LabelDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.",
                valueToProcess.GetType());
        }
        #endregion // ProcessDawInput

        /// <summary>
        /// Subclasses can override this to wrap the text in a different value type.
        /// </summary>
        protected virtual ValueEventArgs GetDisplayValue(string displayString)
        {
            return new TextValueEventArgs(displayString);
        }
    }
}
