namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>Settings of an AES output pair; members are added by the parts that name them.</summary>
    public class AesOutputPairSettings
    {
        public enum ClockSelection
        {
        Internal,
            Incoming,
        }

        public enum Rate
        {
        Default,
            X1,
        X2,
            X4,
        }
    }
}
