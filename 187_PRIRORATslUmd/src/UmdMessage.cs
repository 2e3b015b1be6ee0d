/*
 * Holds one parsed TSL UMD message. The PBC byte count, version and flags are kept only for
 * ToString, while the screen number and display messages are exposed as read-only properties.
 * ToString lays the header fields out one per line, followed by a numbered list of display
 * messages.
 */
using System.Linq;
using System.Text;

namespace PRIRORA.TslUmd
{
    internal class UmdMessage
    {
        private readonly ushort m_pbcByteCount;
        private readonly byte m_version;
        private readonly Flags m_flags;

        internal UmdMessage(
            ushort pbcByteCount, 
            byte version, 
            Flags flags, 
            ushort screen, 
            DisplayMessage[] displayMessages)
        {
            m_pbcByteCount = pbcByteCount;
            m_version = version;
            m_flags = flags;

            Screen = screen;
            // ToArray gives the message its own array, so later changes to the caller's array do
            // not reach it; a null array throws here.
            DisplayMessages = displayMessages.ToArray();
        }

        public DisplayMessage[] DisplayMessages { get; }
        public ushort Screen { get; }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder("--- UmdMessage --- \n");

            stringBuilder.AppendLine($@"PBC: {m_pbcByteCount}");
            stringBuilder.AppendLine($@"VER: {m_version}");
            stringBuilder.AppendLine(m_flags.ToString());
            stringBuilder.AppendLine($@"SCREEN: {Screen}");

            stringBuilder.AppendLine();
            stringBuilder.AppendLine(@"--- DMSGS ---");

            for (ushort dMsgIndex = 0; dMsgIndex < DisplayMessages.Length; dMsgIndex++)
            {
                // Display messages are numbered from 1 in the text, so index 0 prints as DMSG (1).
                stringBuilder.AppendLine($@"[DMSG ({dMsgIndex + 1}) - {DisplayMessages[dMsgIndex]}]");
            }

            return stringBuilder.ToString();
        }
    }
}
