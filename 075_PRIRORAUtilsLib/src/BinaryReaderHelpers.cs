using System.IO;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Big-endian reads over a <see cref="BinaryReader"/>, which itself reads little-endian.
    /// </summary>
    public static class BinaryReaderHelpers
    {
        public static ushort ReadUInt16BigEndian(this BinaryReader reader)
        {
            byte high = reader.ReadByte();
            return (ushort)((high << 8) | reader.ReadByte());
        }

        public static uint ReadUInt32BigEndian(this BinaryReader reader)
        {
            uint value = 0;
            for (int i = 0; i < 4; i++)
                value = (value << 8) | reader.ReadByte();
            return value;
        }
    }
}
