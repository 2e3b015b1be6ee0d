/*
 * Defines two serialisable menu entries that pair an AssignerRegularity with two integers, Regular
 * and Index, plus display text. AuxSelectionMenuItem also carries a TabletConnectionCommand and
 * treats every field, display name included, as part of its identity. PathAssignmentMenuItem
 * identifies itself only by regularity, regular and index, so its two text fields can differ
 * between items that compare equal. In each class GetHashCode mixes exactly the fields Equals
 * compares, which keeps equal items hashing alike.
 */
namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    using System;
    using System.Runtime.Serialization;
    using PRIRORA.NetworkTypes.TabletBridge;

    /// <summary>
    /// Every field except m_displayName is readonly, and all five are data members, so a serialised
    /// copy carries the command as well as the menu position.
    /// </summary>
    [DataContract]
    public class AuxSelectionMenuItem : IEquatable<AuxSelectionMenuItem>
    {
        [DataMember]
        readonly AssignerRegularity m_regularity;
        [DataMember]
        readonly int m_regular;
        [DataMember]
        readonly int m_index;
        [DataMember]
        string m_displayName = "";
        [DataMember]
        readonly TabletConnectionCommand m_command;

        public AuxSelectionMenuItem(string displayName, AssignerRegularity regularity, int regular, int index, TabletConnectionCommand cmd)
        {
            m_displayName = displayName;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
            m_command = cmd;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-XOR chain wrap on overflow instead of throwing in a
            // checked build. Each step multiplies the running value by 397 and XORs in the next
            // field: for a null name, regularity 0, regular 1, index 2 and command 0, the steps
            // give 0, 0, 1, 397 XOR 2 = 399, and finally 399 * 397 = 158403.
            unchecked
            {
                var hashCode = (m_displayName != null ? m_displayName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)m_regularity;
                hashCode = (hashCode * 397) ^ m_regular;
                hashCode = (hashCode * 397) ^ m_index;
                hashCode = (hashCode * 397) ^ (int)m_command;
                return hashCode;
            }
        }

        /// <summary>
        /// The only mutable member; both Equals and GetHashCode read it, so renaming an item
        /// changes its identity and hash.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return m_displayName;
            }
            set
            {
                m_displayName = value;
            }
        }

        public int Regular
        {
            get
            {
                return m_regular;
            }
        }

        public AssignerRegularity Regularity
        {
            get
            {
                return m_regularity;
            }
        }

        public int Index
        {
            get
            {
                return m_index;
            }
        }

        public TabletConnectionCommand Command
        {
            get { return m_command; }
        }


        /// <summary>
        /// Requires the exact same runtime type, so a derived-type instance never equals a base
        /// instance even with identical fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((AuxSelectionMenuItem)obj);
        }

        public bool Equals(AuxSelectionMenuItem other)
        {
            if (null == other)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Names compare ordinally, which is case-sensitive and culture-independent: "Aux 1"
            // and "aux 1" make different items.
            return String.Equals(m_displayName, other.m_displayName, StringComparison.Ordinal)
                   && m_regularity == other.m_regularity
                   && m_regular == other.m_regular
                   && m_index == other.m_index
                   && m_command == other.m_command;
        }
    }

    /// <summary>
    /// This is a specific settings item for digital, analogue, et cetera that can be assigned as a output path
    /// </summary>
    [DataContract]
    public class PathAssignmentMenuItem : IEquatable<PathAssignmentMenuItem>
    {
        [DataMember]
        readonly AssignerRegularity m_regularity;
        [DataMember]
        readonly int m_regular;
        [DataMember]
        readonly int m_index;
        [DataMember]
        string m_displayName = "";
        /// <summary>
        /// Free text shown with the name; it is empty when the constructor argument is omitted and
        /// takes no part in equality or hashing.
        /// </summary>
        [DataMember]
        string m_contextDisplay = "";

        public PathAssignmentMenuItem(string displayName, AssignerRegularity regularity, int regular, int index, string contextDisplay = "")
        {
            m_displayName = displayName;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
            m_contextDisplay = contextDisplay;
        }

        public string DisplayName
        {
            get
            {
                return m_displayName;
            }
            set
            {
                m_displayName = value;
            }
        }

        public int Regular
        {
            get
            {
                return m_regular;
            }
        }

        public AssignerRegularity Regularity
        {
            get
            {
                return m_regularity;
            }
        }

        public int Index
        {
            get
            {
                return m_index;
            }
        }

        public string ContextDisplay
        {
            get
            {
                return m_contextDisplay;
            }
            set
            {
                m_contextDisplay = value;
            }
        }

        /// <summary>
        /// The as cast turns null and any object of another type into null, which the typed
        /// overload then rejects.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as PathAssignmentMenuItem);
        }

        public bool Equals(PathAssignmentMenuItem other)
        {
            if (other == null)
                return false;

            // No == operator is defined on this class, so this is a reference comparison used as a
            // shortcut.
            if (other == this)
                return true;

            // Only the three position fields decide equality; two items with the same regularity,
            // regular 1 and index 2 are equal even when their names differ. The non-short-circuit
            // & evaluates all three comparisons and gives the same result && would.
            return other.Regularity == Regularity & other.Regular == Regular & other.Index == Index; 
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Seeds with 397 and mixes the same three fields Equals compares, leaving out both
                // text fields; unchecked permits wrap-around.
                var hashCode = 397 ^ (int)m_regularity;
                hashCode = (hashCode * 397) ^ m_regular;
                hashCode = (hashCode * 397) ^ m_index;
                return hashCode;
            }
        }

        /// <summary>
        /// Produces a double quote and a space, then regularity, regular and index separated by
        /// spaces, with no display text.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("");
            sb.Append("\" ").Append(Regularity).Append(" ").Append(Regular).Append(" ").Append(Index);
            return sb.ToString();
        }
    }
}
