using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Slate meter.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public struct MeterEntry : IEquatable<MeterEntry>
    {
        /// <summary>
        /// Default meter domain
        /// </summary>
        public static readonly MeterDomain DefaultOriginId = MeterDomain.UnSpecified;

        /// <summary>
        /// Meter domain
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        private MeterDomain m_domainId;

        /// <summary>
        /// Meter type index
        /// </summary>
        [ProtoMember(2)]
        [DataMember]
        private short m_meterType;

        /// <summary>
        /// Meter number
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        private int m_meterNum;

        /// <summary>
        /// Meter leg index
        /// </summary>
        [ProtoMember(4)]
        [DataMember]
        private int m_meterLeg;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="meterType">Index of meter type</param>
        /// <param name="meterNum">Index of meter number</param>
        /// <param name="meterLeg">Index of meter leg</param>
        public MeterEntry(short meterType, int meterNum, int meterLeg = 0)
        {
            // Meters built without a domain get the UnSpecified domain, so they are never equal to
            // the same indices in a named domain.
            m_domainId = DefaultOriginId;
            m_meterType = meterType;
            m_meterNum = meterNum;
            m_meterLeg = meterLeg;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="meterType">Index of meter type</param>
        /// <param name="meterNum">Index of meter number</param>
        /// <param name="meterLeg">Index of meter leg</param>
        public MeterEntry(MeterDomain domainId, short meterType, int meterNum, int meterLeg = 0)
        {
            m_domainId = domainId;
            m_meterType = meterType;
            m_meterNum = meterNum;
            m_meterLeg = meterLeg;
        }

        /// <summary>
        /// Blank meter entry.  Can be used to indicate no meter selection on this page.
        /// </summary>
        public static MeterEntry BlankMeterEntry { get; } = new MeterEntry(MeterDomain.UnSpecified, -1, -1, -1);

        /// <summary>
        /// Meter domain property
        /// </summary>
        public MeterDomain DomainId
        {
            get { return m_domainId; }
        }

        /// <summary>
        /// Meter type property
        /// </summary>
        public short MeterType
        {
            get { return m_meterType; }
        }

        /// <summary>
        /// Meter number property
        /// </summary>
        public int MeterNum
        {
            get { return m_meterNum; }
        }

        /// <summary>
        /// Meter Leg property
        /// </summary>
        public int MeterLeg
        {
            get { return m_meterLeg; }
        }

        public bool Equals(MeterEntry other)
        {
            // Delegates to the == operator, so all four fields define equality.
            return this == other;
        }

        public override bool Equals(Object obj)
        {
            return obj is MeterEntry && Equals((MeterEntry)obj);
        }

        public override int GetHashCode()
        {
            // Each step multiplies by 23 before the XOR. Example: domain 0, type 1, num 2, leg 3
            // gives ((0*23^1)*23^2)*23^3 = 480.
            return (((short)m_domainId * 23 ^ m_meterType) * 23 ^ m_meterNum) * 23 ^ m_meterLeg;
        }

        public static bool operator ==(MeterEntry structA, MeterEntry structB)
        {
            return structA.m_domainId == structB.m_domainId &&
                   structA.m_meterType == structB.m_meterType &&
                   structA.m_meterNum == structB.m_meterNum &&
                   structA.m_meterLeg == structB.m_meterLeg;
        }

        public static bool operator !=(MeterEntry structA, MeterEntry structB)
        {
            return !(structA == structB);
        }

        /// <summary>
        /// Default ToString override.
        /// </summary>
        public override string ToString()
        {
            // Prints the domain by its enum name, e.g. "UnSpecified.-1.-1.-1" for the blank entry.
            return string.Format("{0}.{1}.{2}.{3}", m_domainId, m_meterType, m_meterNum, m_meterLeg);
        }
    }
}
