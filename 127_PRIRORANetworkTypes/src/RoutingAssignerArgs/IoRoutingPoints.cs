/*
 * A value type pairing a RoutingPoint with an IoStyle, compared field by field. It has a
 * predefined Invalid value and a helper that swaps source and destination styles.
 */
namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public struct IoRoutingPoint : IEquatable<IoRoutingPoint>
    {
        /// <summary>
        /// Equality is by value, so any point whose fields are RoutingPoint.Invalid and
        /// IoStyle.None compares equal to this sentinel.
        /// </summary>
        public static readonly IoRoutingPoint Invalid = new IoRoutingPoint
                                                   {
                                                       RoutingPoint = RoutingPoint.Invalid,
                                                       IoStyle = IoStyle.None
                                                   };

        /// <summary>
        /// These are settable properties on a struct: changing a copy, such as one read from a
        /// collection, does not change the stored value.
        /// </summary>
        [DataMember]
        public RoutingPoint RoutingPoint { get; set; }

        [DataMember]
        public IoStyle IoStyle { get; set; }

        public bool Equals(IoRoutingPoint other)
        {
            return RoutingPoint == other.RoutingPoint && IoStyle == other.IoStyle;
        }

        public override bool Equals(object obj)
        {
            return obj is IoRoutingPoint && Equals((IoRoutingPoint)obj);
        }

        public static bool operator ==(IoRoutingPoint left, IoRoutingPoint right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(IoRoutingPoint left, IoRoutingPoint right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // XOR of the two field hashes; equal points hash alike, though different pairs can
            // still collide.
            return RoutingPoint.GetHashCode() ^ IoStyle.GetHashCode();
        }

        public override string ToString()
        {
            return RoutingPoint + " " + IoStyle;
        }
    }

    public static class IoStyleExtensions
    {
        /// <summary>
        /// Source and Destination swap; None and any other value map to None.
        /// </summary>
        public static IoStyle GetOppositeStyle(this IoStyle ioStyle)
        {
            switch (ioStyle)
            {
                case IoStyle.Source:
                    return IoStyle.Destination;
                case IoStyle.Destination:
                    return IoStyle.Source;
                default:
                    return IoStyle.None;
            }
        }
    }
}
