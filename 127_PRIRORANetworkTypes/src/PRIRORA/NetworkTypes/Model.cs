namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum Model
    {
        // Members are added by the parts that name them.
        Unspecified,
        L100,
        L100Plus,
        L2,
        L2v1,
        L2v2,
        L2v3,
        L2v4,
        T2,
        T2v1,
        T2v2,
        T2v3,
        V2,
        V2v1,
        TV_X3,
        RP19_9RU,
        T500A,
        T500AWithExternalClock,
        T500AT25,
        T500AT25WithExternalClock,
        T300AT25,
        T300AT25WithExternalClock,
        T300AT80,
        T300AT80WithExternalClock,
        TCRAT25,
        TCRAT25WithExternalClock,
        TCRAT80,
        TCRAT80WithExternalClock,
    }
}
