namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public enum WriteMode
    {
        NoOverWrite = 0,
        ForceOverwrite = 1
    };
}
