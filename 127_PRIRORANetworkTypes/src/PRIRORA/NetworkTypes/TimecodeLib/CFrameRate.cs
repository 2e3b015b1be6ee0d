using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>A timecode frame rate: whole frames per second and whether it is drop-frame.</summary>
    [DataContract, ProtoContract]
    public class CFrameRate
    {
        /// <summary>25 fps, non drop-frame.</summary>
        public static readonly CFrameRate DefaultFrameRate = new CFrameRate(25);

        public CFrameRate() { }

        /// <summary>24, 25, 30 drop-frame or 30 frames per second.</summary>
        public CFrameRate(eFrameRate frameRate)
            : this(frameRate == eFrameRate.e24FPS ? 24 : frameRate == eFrameRate.e25FPS ? 25 : 30,
                   frameRate == eFrameRate.e30DFFPS)
        {
        }

        /// <summary>Frames per second as a number, e.g. 25.0.</summary>
        public double AsDouble()
        {
            return FramesPerSecond;
        }

        /// <summary>The rate as the eFrameRate it is: 24, 30 drop-frame, 30, else 25 frames per second.</summary>
        public eFrameRate ToEnum()
        {
            return FramesPerSecond == 24 ? eFrameRate.e24FPS
                : FramesPerSecond == 30 ? (DropFrame ? eFrameRate.e30DFFPS : eFrameRate.e30FPS)
                : eFrameRate.e25FPS;
        }

        public CFrameRate(int framesPerSecond, bool dropFrame = false)
        {
            FramesPerSecond = framesPerSecond;
            DropFrame = dropFrame;
        }

        [DataMember, ProtoMember(1)] public int FramesPerSecond { get; private set; }
        [DataMember, ProtoMember(2)] public bool DropFrame { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is CFrameRate other && other.FramesPerSecond == FramesPerSecond && other.DropFrame == DropFrame;
        }

        public override int GetHashCode()
        {
            return FramesPerSecond * 2 + (DropFrame ? 1 : 0);
        }

        public override string ToString()
        {
            return FramesPerSecond + (DropFrame ? " DF" : "") + " fps";
        }
    }
}
