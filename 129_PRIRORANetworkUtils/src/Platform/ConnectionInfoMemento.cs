/*
 * Holds a saved network connection's name, unique identifier and GUID string in XML form, with
 * file loading and saving inherited from FileSerializableObject.
 */
using System.Xml.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    [XmlType("ConnectionInfo")]
    public class ConnectionInfoMemento : FileSerializableObject<ConnectionInfoMemento>
    {
        public ConnectionInfoMemento()
        {
            /* needed for XML serialization */
        }

        [XmlElement("Name")] public string ConnectionName { get; set; }

        [XmlElement("UniqueIdentifier")] public string UniqueIdentifier { get; set; }

        //This name is kept for save compatibility reasons
        [XmlElement("GUID")] public string GuidStr { get; set; }

        /// <summary>
        /// Equality ignores ConnectionName: only UniqueIdentifier and GuidStr are compared, and a
        /// null argument gives false.
        /// </summary>
        public bool Equals(ConnectionInfoMemento obj)
        {
            return
                !ReferenceEquals(obj, null) &&
                string.Equals(obj.UniqueIdentifier, UniqueIdentifier) &&
                string.Equals(obj.GuidStr, GuidStr);
        }
    }
}
