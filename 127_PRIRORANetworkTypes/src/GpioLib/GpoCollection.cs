/*
 * Set of output lines kept sorted by number, with one entry per number when built through AddGpio;
 * it is used as output action data. Lookups return Unknown for missing numbers. Comparison checks
 * the count first and then the numbers pairwise, ignoring states. After deserialization a callback
 * makes sure the list exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using PRIRORA.NetworkTypes.GpioLib;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [ProtoContract]
    [DataContract]
    public class GpoCollection : IOutputActionData, IComparable
    {
        /// <summary>
        /// Not readonly, so the deserialization callback can put in a list when none arrived.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        private List<Gpo> m_gpoList;

        public GpoCollection()
        {
            m_gpoList = new List<Gpo>();
        }

        public GpoCollection(Gpo gpo)
            : this()
        {
            AddGpo(gpo);
        }

        public GpoCollection(List<Gpo> gpoList)
        {
            // Stores the caller's list itself, without copying it or merging duplicate numbers; a
            // null list throws at the Sort call.
            m_gpoList = gpoList;
            m_gpoList.Sort();
        }

        public void AddGpo(Gpo gpo)
        {
            // Removing the old entry first keeps one entry per number: adding [3:PulseOn] to
            // [3:Off] leaves only [3:PulseOn].
            m_gpoList.RemoveAll(p => p.Number == gpo.Number);
            m_gpoList.Add(gpo);
            // Re-sorting after each add keeps the ascending order that CompareTo pairs entries by.
            m_gpoList.Sort();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Gpo> GpoList
        {
            // A read-only view over the live list, not a snapshot.
            get { return m_gpoList.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the state of the GPO from the list.
        /// </summary>
        /// <param name="gpoNum">The GPO number</param>
        /// <returns>The state of the GPO or Unknown if it was not found</returns>
        public Gpo.State GetGpoState(int gpoNum)
        {
            Gpo gpo = m_gpoList.Find(p => p.Number == gpoNum);
            // A missing number and a stored Unknown both come back as Unknown, the enum's zero
            // value.
            return gpo == null ? Gpo.State.Unknown : gpo.Status;
        }

        #region IComparable Membersires

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            GpoCollection otherGpo = obj as GpoCollection;
            if (otherGpo == null)
            {
                throw new ArgumentException("Argument not of type GpoCollection", "obj");
            }

            if (ReferenceEquals(this, otherGpo)) return 0;

            if (GpoList == null) return -1;

            // The count decides first: three entries against two gives 1, whatever the numbers
            // are.
            int res = GpoList.Count - otherGpo.GpoList.Count;

            // if they are equal in number of Gpos, compare the Gpos themselves
            if (res == 0)
            {
                for (int i = 0; i < GpoList.Count; i++)
                {
                    // Pairs entries by position, which is valid because both lists are sorted;
                    // [1:On][2:On] against [1:Off][2:Off] comes out 0.
                    res = GpoList[i].CompareTo(otherGpo.GpoList[i]);
                    if (res != 0) break;
                }
            }

            return res;
        }

        #endregion

        public override int GetHashCode()
        {
            // XORs the count with each number's hash, consistent with Equals, which also depends
            // only on the count and the numbers.
            int hash = GpoList.Count.GetHashCode();
            foreach (Gpo gpo in GpoList)
            {
                hash ^= gpo.GetHashCode();
            }
            return hash;
        }

        public static int Compare(GpoCollection left, GpoCollection right)
        {
            if (ReferenceEquals(left, right)) return 0; // null == null
            if (ReferenceEquals(left, null)) return -1; // all others are bigger than null
            return left.CompareTo(right);
        }

        public override bool Equals(object obj)
        {
            GpoCollection other = obj as GpoCollection;
            if (ReferenceEquals(other, null)) return false;
            return CompareTo(other) == 0;
        }

        public bool Equals(GpoCollection other)
        {
            return Compare(this, other) == 0;
        }

        public static bool operator ==(GpoCollection left, GpoCollection right)
        {
            if (ReferenceEquals(left, null)) return ReferenceEquals(right, null); // null == null
            return left.Equals(right);
        }

        public static bool operator !=(GpoCollection left, GpoCollection right)
        {
            return !(left == right);
        }

        public static bool operator <(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(GpoCollection left, GpoCollection right)
        {
            return Compare(left, right) >= 0;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            foreach (Gpo gpo in m_gpoList)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", gpo);
            }
            sb.Append("]");
            // Prefixes object.ToString, which is the full type name, giving for example
            // PRIRORA.NetworkTypes.GpioLib.GpoCollection[[1:On][2:Off]].
            return base.ToString() + sb;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so if the list member is absent from
        /// the data the field would stay null. This callback restores an empty list so that AddGpo
        /// and the other members can run.
        /// </summary>
        [OnDeserialized]
        private void OnDeseriaised(StreamingContext context)
        {
            if (m_gpoList == null)
            {
                m_gpoList = new List<Gpo>();
            }
        }
    }
}
