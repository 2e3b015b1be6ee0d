namespace PRIRORA.UtilsLib
{
    /// <summary>The instruction set a process runs as; Any (the default) stands for every one.</summary>
    public enum Architecture
    {
        Any,
        X86,
        X64,
    }
}
