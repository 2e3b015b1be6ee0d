/*
 * Captures the clock source, the preferred-master value and a description from a native clocking
 * status message body at construction, so later reads never go back to the native message.
 */
namespace DanteFacade.ConMon
{
    public partial class ClockingStatus
    {
        private ushort m_clockSource;
        private uint m_preferredMaster;
        private string m_description;

        internal unsafe ClockingStatus(ushort bodySize, conmon_message_body_t* messageBody)
        {
            m_clockSource = Module1.conmon_audinate_clocking_status_get_clock_source(messageBody);
            // The native value is kept as a raw uint, not turned into a bool.
            m_preferredMaster = Module1.conmon_audinate_clocking_status_is_clock_preferred(messageBody);
            m_description = BuildDescription(bodySize, messageBody);
        }

        public ushort ClockSource
        {
            get { return m_clockSource; }
        }
        public uint PreferredMaster
        {
            get { return m_preferredMaster; }
        }

        public string Description()
        {
            return m_description;
        }
    }
}
