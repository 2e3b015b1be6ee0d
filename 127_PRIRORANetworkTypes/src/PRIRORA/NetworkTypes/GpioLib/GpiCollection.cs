using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
    /// <summary>
    /// Input line activity kept sorted by number: the data that GPI input actions match against.
    /// Collections are ordered first by count, then entry by entry, as <see cref="GpioCollection"/>.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GpiCollection : IInputActionData
    {
        [DataMember]
        [ProtoMember(1)]
        private List<Gpi> m_gpiList;

        public GpiCollection()
        {
            m_gpiList = new List<Gpi>();
        }

        public GpiCollection(Gpi gpi)
            : this()
        {
            m_gpiList.Add(gpi);
        }

        /// <summary>The given list is kept, not copied, and is sorted in place.</summary>
        public GpiCollection(List<Gpi> gpiList)
        {
            m_gpiList = gpiList;
            m_gpiList.Sort();
        }

        /// <summary>Adds a GPI; one already held with the same number is replaced.</summary>
        public void AddGpi(Gpi gpi)
        {
            m_gpiList.RemoveAll(p => p.Number == gpi.Number);
            m_gpiList.Add(gpi);
            m_gpiList.Sort();
        }

        public ReadOnlyCollection<Gpi> GpiList
        {
            get { return m_gpiList.AsReadOnly(); }
        }

        /// <summary>
        /// True when any entry of the other collection has the same number and the same state as
        /// an entry here; a GPI input action fires on such an overlap.
        /// </summary>
        public bool ContainsAnyOfThese(GpiCollection other)
        {
            return other != null && other.m_gpiList.Any(g => m_gpiList.Exists(p => p.Number == g.Number && p.Status == g.Status));
        }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            GpiCollection other = obj as GpiCollection;
            if (other == null)
            {
                throw new ArgumentException("Argument not of type GpiCollection", "obj");
            }

            int res = m_gpiList.Count - other.m_gpiList.Count;
            for (int i = 0; res == 0 && i < m_gpiList.Count; i++)
            {
                res = m_gpiList[i].CompareTo(other.m_gpiList[i]);
            }

            return res;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            foreach (Gpi gpi in m_gpiList)
            {
                sb.Append(gpi);
            }
            return sb.Append("]").ToString();
        }

        /// <summary>A serializer that skips constructors leaves the list null when no entries arrive.</summary>
        [OnDeserialized]
        private void OnDeserialised(StreamingContext context)
        {
            if (m_gpiList == null)
            {
                m_gpiList = new List<Gpi>();
            }
        }
    }
}
