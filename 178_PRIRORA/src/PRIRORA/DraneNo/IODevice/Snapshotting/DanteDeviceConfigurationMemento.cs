using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Snapshotting
{
    /// <summary>
    /// Base for per-device configuration data; equality here compares DataVersion only, and
    /// subclasses add their own fields.
    /// </summary>
    public abstract class DanteDeviceConfigurationMemento : IEquatable<DanteDeviceConfigurationMemento>
    {
        private int m_dataVersion;

        protected DanteDeviceConfigurationMemento()
        {
        }

        /// <summary>
        /// Use the GetHashCode method to test equality quickly based on this value, followed by the public/instance/*half serialisation* Equals method to confirm equality.
        /// </summary>
        public int DataVersion
        {
            get { return m_dataVersion; }
            set
            {
                // DataVersion may be set once; a second assignment after a non-zero value trips
                // the assert.
                PriroraAssert.Assert(m_dataVersion==0, "DataVersion has already been set.");
                m_dataVersion = value;
            }
        }

        public bool Equals(DanteDeviceConfigurationMemento other)
        {
            // Two mementos with the same DataVersion compare equal at this level regardless of
            // concrete type.
            return other != null && DataVersion.Equals(other.DataVersion);
        }

        public override bool Equals(object obj)
        {
            var other = obj as DanteDeviceConfigurationMemento;
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            return DataVersion.GetHashCode();
        }
    }
}
