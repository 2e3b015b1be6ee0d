namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum KvmDisplayConnections
    {
        // Members are added by the parts that name them.

        // One bit per video input the KVM card reports connected (part 109, KvmCard). The bits
        // follow the order of the card's FakeStatus command arguments (internal3, user1, user2,
        // aux); bit 0 (internal 3) is named by no caller.
        User1 = 1 << 1,
        User2 = 1 << 2,
        Aux = 1 << 3,
    }
}
