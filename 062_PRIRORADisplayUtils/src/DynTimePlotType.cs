namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Selects how the dynamics time plot begins, either open or closed.
    /// </summary>
    public enum DynTimePlotType
    {
        StartOpen,
        StartClosed,
        Release
    }
}
