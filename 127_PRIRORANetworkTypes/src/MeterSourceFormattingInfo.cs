using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Formatting settings for retrieving meters from a particular source.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public struct MeterSourceFormattingInfo
    {
        [DataMember]
        [ProtoMember(1)]
        private FormatComponentType m_componentType;
        [ProtoMember(2)]
        [DataMember]
        private double m_xPos;
        [DataMember]
        [ProtoMember(3)]
        private double m_yPos;
        [DataMember]
        [ProtoMember(4)]
        private double m_zPos;
        /// <summary>
        /// A default(MeterSourceFormattingInfo) has a null label and skips the range asserts.
        /// </summary>
        [ProtoMember(5)]
        [DataMember]
        private string m_label;

        /// <summary>
        /// A format-unaware default formatting info value that can be used in cases where format specific funcs are
        /// doing the formatting, and this field isn't needed to get the formatted meter.
        /// </summary>
        public static MeterSourceFormattingInfo FormatUnawareFormattingInfo { get; } = 
            new MeterSourceFormattingInfo(string.Empty, FormatComponentType.Xyz, 0.0, 0.0, 0.0);

        public MeterSourceFormattingInfo(string label, FormatComponentType formatComponentType, double xPos, double yPos, double zPos)
        {
            m_label = label;
            m_componentType = formatComponentType;
            m_xPos = xPos;
            m_yPos = yPos;
            m_zPos = zPos;
            // Asserts read the properties, so all fields must be assigned first. Allowed ranges: X
            // -1..1, Y and Z 0..1.
            PriroraAssert.Assert(XPos >= -1.0);
            PriroraAssert.Assert(XPos <= 1.0);
            PriroraAssert.Assert(YPos >= 0.0);
            PriroraAssert.Assert(YPos <= 1.0);

            PriroraAssert.Assert(ZPos >= 0.0);
            PriroraAssert.Assert(ZPos <= 1.0);
        }

        public FormatComponentType ComponentType { get { return m_componentType; } }

        // m_XPos is a translation left or right, -1.0 = far left, 1.0 = far right
        public double XPos { get { return m_xPos; } }

        // m_YPos is a translation towards or away, 0.0 = lte z position, 1.0 = gte z position
        public double YPos { get { return m_yPos; } }

        // m_ZPos is a translation in perspective, 0.0 = foreground, 1.0 = background
        public double ZPos { get { return m_zPos; } }

        public string Label { get { return m_label; } }
    }
}
