/*
 * Extends client details with a network address, data tag, local flag, data index and command
 * behaviour, and defines identity by tag, machine name and IP address.
 */
using System;

namespace PRIRORA.ProjectLib {
    [Serializable]
    public class ProxyClientDetails : ClientDetails {
        /// <summary>
        /// Starts TagName and IpAddress as empty strings rather than null, so AssignedToData
        /// returns false and TagName.GetHashCode has a value to hash.
        /// </summary>
        private ProxyClientDetails() {
            IpAddress = string.Empty;
            TagName = string.Empty;
        }

        public ProxyClientDetails(ClientDetails details, string ipAddress, bool isLocal)
            : base(details) {
            // New details default to DataOriginator with no tag; only the copy constructor carries
            // over an existing behaviour, tag and data index.
            CommandBehaviour = ClientDataBehaviour.DataOriginator;
            IpAddress = ipAddress;
            TagName = string.Empty;
            IsLocal = isLocal;
        }

        public ProxyClientDetails(NetworkTypes.ComponentType type, string machineName, string ipAddress, string networkGroup, uint networkIndex, bool isLocal)
            : base(type, machineName, networkGroup, networkIndex) {
            CommandBehaviour = ClientDataBehaviour.DataOriginator;
            IpAddress = ipAddress;
            TagName = string.Empty;
            IsLocal = isLocal;
        }

        public ProxyClientDetails(ProxyClientDetails other) : base(other) {
            CommandBehaviour = other.CommandBehaviour;
            DataIndex = other.DataIndex;
            IpAddress = other.IpAddress;
            TagName = other.TagName;
            IsLocal = other.IsLocal;
        }

        public int DataIndex { get; set; }
        public string TagName { get; set; }
        public string IpAddress { get; set; }
        public ClientDataBehaviour CommandBehaviour { get; set; }
        /// <summary>
        /// True only when TagName holds non-whitespace text, so a tag of " " counts as unassigned.
        /// </summary>
        public bool AssignedToData() { return !string.IsNullOrWhiteSpace(TagName); }
        public bool IsLocal { get; set; }

        /// <summary>
        /// IsLocal, DataIndex and CommandBehaviour are ignored, so a local and a remote entry with
        /// the same tag, machine and address are equal.
        /// </summary>
        public bool Equals(ProxyClientDetails other) {
            return other != null &&
                Equals(TagName, other.TagName) &&
                Equals(MachineName, other.MachineName) &&
                Equals(IpAddress, other.IpAddress);
        }

        public override bool Equals(object obj) {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return Equals(obj as ProxyClientDetails);
        }

        /// <summary>
        /// Uses a subset of the fields Equals compares, so equal instances always hash alike;
        /// entries that differ only by IpAddress share a hash.
        /// </summary>
        public override int GetHashCode() { return TagName.GetHashCode() ^ MachineName.GetHashCode(); }

        public override string ToString() {
            return base.ToString()
                + " " + string.Format("{0}:{1} {2} PID={3}", IpAddress, TagName, IsLocal ? "LOC" : "REM", ProcessId);
        }
    }
}
