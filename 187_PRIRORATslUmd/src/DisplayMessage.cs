/*
 * Holds one display entry decoded by MessageReader: its index, its raw control word, the length
 * field as read from the packet, and the decoded text.
 */
using System;

namespace PRIRORA.TslUmd
{
    internal class DisplayMessage
    {
        private readonly UInt16 m_control;
        private readonly UInt16 m_length;

        /// <summary>The index (address) of the display</summary>
        public UInt16 Index { get; }

        /// <summary>The display text</summary>
        public string Text { get; }

        internal DisplayMessage(UInt16 index, UInt16 control, UInt16 length, string text)
        {
            Index = index;
            m_control = control;
            m_length = length;
            Text = text;
        }

        /// <summary>
        /// The length shown is the header value, which differs from Text.Length for UTF-16 text or
        /// when the text bytes were skipped.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Index: {0}, Control: {1}, Length: {2}, Text: {3}", Index, m_control, m_length, Text);
        }
    }
}
