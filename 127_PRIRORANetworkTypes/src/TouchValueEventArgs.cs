/*
 * Carries a touch on/off event as an event value. Two shared presets carry no surface id, and a
 * public constructor builds values with one.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class TouchValueEventArgs : ValueEventArgs {
        [DataMember, ProtoMember(1)] private readonly TouchEventType m_touchValue;

        /// <summary>
        /// Private, so outside this class the only values without a surface id are the two static
        /// presets.
        /// </summary>
        private TouchValueEventArgs(TouchEventType touchValue) {
            m_touchValue = touchValue;
        }

        public TouchValueEventArgs(TouchEventType touchValue, short surfaceId)
            : this(touchValue) {
            SurfaceId = surfaceId;
        }

        /// <summary> Serialization constructor (empty) </summary>
        public TouchValueEventArgs() {
        }

        /// <summary>
        /// Shared instances; callers that need a surface id use the two-argument constructor
        /// instead.
        /// </summary>
        public static readonly TouchValueEventArgs TouchOn = new TouchValueEventArgs(TouchEventType.TouchOn);
        public static readonly TouchValueEventArgs TouchOff = new TouchValueEventArgs(TouchEventType.TouchOff);

        /// <summary> The value to represent with this object instance </summary>
        public TouchEventType TouchValue {
            get { return m_touchValue; }
        }

        public override string ToString() {
            return base.ToString() + " " + m_touchValue.ToString();
        }
    }
}
