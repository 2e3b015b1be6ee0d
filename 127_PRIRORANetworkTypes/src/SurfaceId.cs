/*
 * Encodes a surface identity in two bytes, a connectivity mode in the high byte and a connection
 * index in the low byte, and converts it to and from a 16-bit value. Building from a short checks
 * the mode against the enum and throws on failure. TryParse applies the same check but returns
 * false instead of throwing.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Useful way of expressing IDs of components which exist on the EuCon Connectivity bus.
    ///     This type is immutable and can be implicitly cast to a short where required.
    ///     To convert from a short value, please use the provided explicit conversion operator.
    /// </summary>
    public struct SurfaceId
    {
        public static readonly SurfaceId DefaultInternalId = new SurfaceId(ConnectivityMode.Internal, 1);
        /// <summary>
        /// The same default, expressed through the implicit short conversion below.
        /// </summary>
        public static readonly short DefaultInternalIntId = DefaultInternalId;

        private readonly byte m_connectivityMode;
        private readonly byte m_connectionIndex;

        /// <summary>
        /// Both arguments are truncated to a byte, so an index of 300 is stored as 44.
        /// </summary>
        public SurfaceId(ConnectivityMode connectivityMode, int connectionIndex)
        {
            m_connectivityMode = (byte) connectivityMode;
            m_connectionIndex = (byte) connectionIndex;
        }

        /// <summary>
        /// If the text names no mode, both parts fall back to the default internal ID and
        /// connectionIndex is ignored.
        /// </summary>
        public SurfaceId(string connectivityModeString, int connectionIndex)
        {
            ConnectivityMode tmp;
            if (Enum.TryParse(connectivityModeString, out tmp))
            {
                m_connectivityMode = (byte) tmp;
                m_connectionIndex = (byte) connectionIndex;
            }
            else
            {
                m_connectivityMode = (byte) DefaultInternalId.ConnectivityMode;
                m_connectionIndex = (byte) DefaultInternalId.ConnectionIndex;
            }
        }

        public SurfaceId(short idAsInt)
        {
            // Only the high byte is checked; any low byte is accepted as the index.
            if (!Enum.IsDefined(typeof (ConnectivityMode), (idAsInt >> 8) & 0xFF))
            {
                throw new ArgumentException("Not a valid ID; mode is out-of range.", "idAsInt");
            }

            m_connectivityMode = (byte) ((idAsInt >> 8) & 0xFF);
            m_connectionIndex = (byte) (idAsInt & 0xFF);
        }

        public ConnectivityMode ConnectivityMode
        {
            get { return (ConnectivityMode) m_connectivityMode; }
        }

        public short ConnectionIndex
        {
            get { return m_connectionIndex; }
        }

        /// <summary>
        ///     Cast from short to SurfaceId
        /// </summary>
        /// <param name="idAsInt"></param>
        /// <returns></returns>
        public static explicit operator SurfaceId(short idAsInt)
        {
            return new SurfaceId(idAsInt);
        }

        public static implicit operator short(SurfaceId surfaceId)
        {
            // Example: a mode with value 2 and index 5 gives (2 << 8) | 5 = 517, which is 0x0205.
            var upper = surfaceId.m_connectivityMode << 8;
            int lower = surfaceId.m_connectionIndex;
            return (short) ((upper | lower) & 0xFFFF);
        }

        public static bool TryParse(short idAsInt, out SurfaceId surfaceId)
        {
            if (Enum.IsDefined(typeof (ConnectivityMode), (idAsInt >> 8) & 0xFF))
            {
                surfaceId = new SurfaceId(idAsInt);
                return true;
            }
            // Returns default(SurfaceId) together with false when the mode is undefined.
            surfaceId = default(SurfaceId);
            return false;
        }

        public override string ToString()
        {
            return "<" + ConnectivityMode + " " + ConnectionIndex + ">";
        }
    }
}
