namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum SnmpPrivacyProtocol
    {
        // Members are added by the parts that name them.
        Des,
        TripleDes,
        Aes128,
        Aes192,
        Aes256,
    }
}
