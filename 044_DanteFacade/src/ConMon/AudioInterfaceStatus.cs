/*
 * Reads four audio interface values from a native ConMon message body once, at construction, and
 * keeps them only as formatted text that Description returns. Later reads never touch the native
 * message.
 */
using System.Text;

namespace DanteFacade.ConMon
{
    public class AudioInterfaceStatus
    {
        private string m_description;

        /// <summary>
        /// bodySize is not used here. Each value becomes one indented line; for example, 8 channels
        /// per TDM gives "  audio chans per tdm = 8" followed by a newline.
        /// </summary>
        private unsafe string BuildDescription(ushort bodySize, conmon_message_body_t* messageBody)
        {
            StringBuilder sb = new StringBuilder();
            
            var chansPerTdm = Module1.conmon_audinate_audio_interface_get_chans_per_tdm(messageBody);
            var framing = Module1.conmon_audinate_audio_interface_get_framing(messageBody);
            var alignment = Module1.conmon_audinate_audio_interface_get_alignment(messageBody);
            var channelMapping = Module1.conmon_audinate_audio_interface_get_channel_mapping(messageBody);

            sb.AppendFormat("  audio chans per tdm = {0}", chansPerTdm).AppendLine();
            sb.AppendFormat("  audio framing = {0}", framing).AppendLine();
            sb.AppendFormat("  audio alignment = {0}", alignment).AppendLine();
            sb.AppendFormat("  audio channel mapping = {0}", channelMapping).AppendLine();

            return sb.ToString();
        }

        internal unsafe AudioInterfaceStatus(ushort bodySize, conmon_message_body_t* messageBody)
        {
            m_description = BuildDescription(bodySize, messageBody);
        }

        public string Description()
        {
            return m_description;
        }
    }
}
