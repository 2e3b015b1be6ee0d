using System;

namespace DanteFacade.ConMon
{
    /// <summary>
    /// Represents a Dante Manager network interface for Dante traffic.
    /// </summary>
    public partial class ManagerInterface
    {
        /// <summary>
        /// Initialize interface.
        /// </summary>
        unsafe internal ManagerInterface(string name, int index, byte* macAddress)
        {
            // Name and index are stored, but equality below compares only the built description,
            // so two instances match when name, index and MAC address render the same text.
            m_name = name;
            m_index = index;
            m_description = BuildDescription(name, index, macAddress);
        }

        /// <returns>Description of Manager interface with its name, index, and MAC address.</returns>
        public override string ToString()
        {
            return m_description;
        }

        public override bool Equals(object obj)
        {
            // Equality is by description string, so any object whose ToString yields the same text
            // compares equal, even one that is not a ManagerInterface.
            return (null != obj && obj.ToString() == ToString());
        }

        /// <summary>
        /// Interface name of the network interface for Manager traffic.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Zero-based index of the interface.
        /// </summary>
        public int Index
        {
            get { return m_index; }
        }

        private string m_description;
        private string m_name;
        private int m_index;
    }
}
