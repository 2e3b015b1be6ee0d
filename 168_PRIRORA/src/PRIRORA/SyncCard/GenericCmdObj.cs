/*
 * Holds one generic command: the command code and destination byte are fixed at construction,
 * while the data starts as null and can be set or replaced afterwards; the setter keeps the
 * caller's array itself, not a copy.
 */
namespace PRIRORA.SyncCard
{
    public class GenericCmdObj
    {
        readonly byte m_Destination;
        readonly GenericCommands m_Command;
        byte[] m_Data;

        public GenericCmdObj(GenericCommands command, byte destination)
        {
            m_Destination = destination;
            m_Command = command;
            Data = null;
        }

        public byte Destination
        {
            get { return m_Destination; }
        }

        public GenericCommands Command
        {
            get { return m_Command; }
        }

        public byte[] Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
    }
}
