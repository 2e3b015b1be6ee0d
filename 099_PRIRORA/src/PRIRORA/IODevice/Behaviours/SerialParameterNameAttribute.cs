/*
 * Attribute that stores a serial parameter name, optionally prefixed by an index when it is read.
 */
namespace PRIRORA.IODevice.Behaviours
{
    using System;

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SerialParameterNameAttribute: Attribute
    {
        private readonly string m_parameterName;
        private readonly bool m_isIndexed;

        public SerialParameterNameAttribute(string parameterName, bool isIndexed = false)
        {
            m_parameterName = parameterName;
            m_isIndexed = isIndexed;
        }

        public string GetParameterName(int index = 0)
        {
            // When indexed, the index and a space come first, so index 3 with "Gain" gives "3
            // Gain"; otherwise the index argument is ignored.
            return m_isIndexed ? $"{index} {m_parameterName}" : m_parameterName;
        }
    }
}
