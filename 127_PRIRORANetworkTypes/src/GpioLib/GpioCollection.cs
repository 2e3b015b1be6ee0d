/*
 * Set of GPIO lines kept sorted by number; it implements the input and output action data
 * interfaces. AddGpio replaces any entry with the same number and re-sorts, so a list built
 * through it holds one entry per number in ascending order. The pairwise comparison depends on
 * that order. Ordering looks at the count and then the numbers, so states never affect equality,
 * hashing or sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoContract]
    public class GpioCollection : IInputActionData, IComparable, IOutputActionData
    {
        /// <summary>
        /// Readonly fixes only the reference; the contents still change through AddGpio.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private readonly List<Gpio> m_gpioList;

        public GpioCollection()
        {
            m_gpioList = new List<Gpio>();
        }

        public GpioCollection(Gpio gpio)
            : this()
        {
            AddGpio(gpio);
        }

        public GpioCollection(List<Gpio> gpioList)
        {
            PriroraAssert.Assert(gpioList != null);
            m_gpioList = gpioList;
            m_gpioList.Sort();
        }

        public IEnumerable<int> Numbers
        {
            // Lazy query over the live list, so enumerating it later also sees entries added in
            // between.
            get { return m_gpioList.Select(g => g.Number); }
        }

        public void AddGpio(Gpio gpio)
        {
            PriroraAssert.Assert(gpio != null);
            // Dropping the old entry first keeps one entry per number: adding [2:Set] to
            // [2:NotSet] leaves just [2:Set].
            m_gpioList.RemoveAll(p => p.Number == gpio.Number);
            m_gpioList.Add(gpio);
            m_gpioList.Sort();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Gpio> GpioList
        {
            // A read-only view over the live list, not a snapshot.
            get { return m_gpioList.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the state of the GPIO from the list.
        /// </summary>
        /// <param name="gpioNum">The GPIO number</param>
        /// <returns>The state of the GPIO or Unknown if it was not found</returns>
        public Gpio.State GetGpioState(int gpioNum)
        {
            Gpio gpio = m_gpioList.Find(p => p.Number == gpioNum);
            // Unknown is also a storable state, so an Unknown result can mean either a stored
            // Unknown or no entry at all.
            return gpio == null ? Gpio.State.Unknown : gpio.Status;
        }

        /// <summary>
        /// True when any entry of the other collection has the same number and the same state as
        /// an entry here; a GPI input action fires on such an overlap.
        /// </summary>
        public bool ContainsAnyOfThese(GpioCollection other)
        {
            return other != null && other.m_gpioList.Any(g => g.Status == GetGpioState(g.Number) && m_gpioList.Exists(p => p.Number == g.Number));
        }

        #region IComparable Membersires

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            GpioCollection otherGpio = obj as GpioCollection;
            if (otherGpio == null)
            {
                throw new ArgumentException("Argument not of type GpioCollection", "obj");
            }

            if (ReferenceEquals(this, otherGpio)) return 0;

            if (GpioList == null) return -1;

            // The count decides first: [1][2] against [5] gives 2 - 1 = 1, whatever the numbers
            // are.
            int res = GpioList.Count - otherGpio.GpioList.Count;

            // if they are equal in number of Gpios, compare the Gpios themselves
            if (res == 0)
            {
                for (int i = 0; i < GpioList.Count; i++)
                {
                    // Pairs entries by position, which lines up like numbers only because both
                    // lists are sorted; [1:Set][4:Set] against [1:NotSet][4:NotSet] comes out 0.
                    res = GpioList[i].CompareTo(otherGpio.GpioList[i]);
                    if (res != 0) break;
                }
            }

            return res;
        }

        #endregion

        public override int GetHashCode()
        {
            // XORs the count with each number's hash, which matches Equals, since that also
            // depends only on the count and the numbers.
            int hash = GpioList.Count.GetHashCode();
            foreach (Gpio gpio in GpioList)
            {
                hash ^= gpio.GetHashCode();
            }
            return hash;
        }

        public static int Compare(GpioCollection left, GpioCollection right)
        {
            if (ReferenceEquals(left, right)) return 0; // null == null
            if (ReferenceEquals(left, null)) return -1; // all others are bigger than null
            return left.CompareTo(right);
        }

        public override bool Equals(object obj)
        {
            GpioCollection other = obj as GpioCollection;
            if (ReferenceEquals(other, null)) return false;
            return CompareTo(other) == 0;
        }

        public bool Equals(GpioCollection other)
        {
            return Compare(this, other) == 0;
        }

        public static bool operator ==(GpioCollection left, GpioCollection right)
        {
            if (ReferenceEquals(left, null)) return ReferenceEquals(right, null); // null == null
            return left.Equals(right);
        }

        public static bool operator !=(GpioCollection left, GpioCollection right)
        {
            return !(left == right);
        }

        public static bool operator <(GpioCollection left, GpioCollection right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(GpioCollection left, GpioCollection right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(GpioCollection left, GpioCollection right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(GpioCollection left, GpioCollection right)
        {
            return Compare(left, right) >= 0;
        }

        public override string ToString()
        {
            // Produces text such as [[1:Set][2:NotSet]].
            StringBuilder sb = new StringBuilder("[");
            foreach (Gpio gpio in m_gpioList)
            {
                sb.Append(gpio);
            }
            sb.Append("]");
            return sb.ToString();
        }
    }
}
