/*
 * A configuration memento for serially connected devices that adds a connection address and port
 * to the base DataVersion. Each property can be assigned only once, so the XML serialiser fills a
 * fresh instance. Equality requires the base DataVersion check to pass and both connection fields
 * to match, and the hash combines the same three values.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Snapshotting
{
    public class SerialDanteDeviceConfigurationMemento : DanteDeviceConfigurationMemento, IEquatable<SerialDanteDeviceConfigurationMemento>
    {
        public const int CurrentVersion = 1;
        private string m_connectionAddress;

        private int m_connectionPort;

        public SerialDanteDeviceConfigurationMemento()
        {
        }

        /// <summary>
        /// Used by the XML serialiser plugin to configure this class before first use.
        /// </summary>
        public string ConnectionAddress
        {
            get { return m_connectionAddress; }
            set
            {
                // A null address counts as unset, so the first assignment passes and any later one
                // asserts.
                PriroraAssert.Assert(m_connectionAddress==null, "ConnectionAddress has already been set.");
                m_connectionAddress = value;
            }
        }

        /// <summary>
        /// Used by the XML serialiser plugin to configure this class before first use.
        /// </summary>
        public int ConnectionPort
        {
            get { return m_connectionPort; }
            set
            {
                // Port 0 counts as unset, so a second assignment asserts only after a non-zero
                // port has been stored.
                PriroraAssert.Assert(m_connectionPort==0, "ConnectionPort has already been set.");
                m_connectionPort = value;
            }
        }

        public bool Equals(SerialDanteDeviceConfigurationMemento other)
        {
            if (other==null)
            {
                return false;
            }
            // The base check compares DataVersion, so two mementos with the same endpoint but
            // different versions are not equal.
            if (!base.Equals(other))
            {
                return false;
            }
            return ConnectionAddress.Equals(other.ConnectionAddress) && ConnectionPort.Equals(other.ConnectionPort);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SerialDanteDeviceConfigurationMemento;
            return other!=null && Equals(other);
        }

        public override int GetHashCode()
        {
            // XOR of the same three values that Equals compares keeps equal instances at equal
            // hashes; for example, version 1 and port 5000 with the same address always give the
            // same result.
            return base.GetHashCode() ^ ConnectionAddress.GetHashCode() ^ ConnectionPort.GetHashCode();
        }
    }
}
