/*
 * Value type holding two long timestamps, settable only inside this assembly.
 */
namespace SystemStartSequencer
{
    public struct HeartbeatTimestamps
    {
        public long Timestamp { get; internal set; }

        public long TimestampGui { get; internal set; }
    }
}
