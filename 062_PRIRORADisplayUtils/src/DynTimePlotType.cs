namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Selects how the dynamics time plot begins, either open or closed.
    /// </summary>
    public enum DynTimePlotType
    {
        StartOpen,
        StartClosed,
        Release,
        // The gate's plots (196 GateViewModel): its gain reduction, and its output while ducking.
        GainReduction,
        GateOutput,
    }
}
