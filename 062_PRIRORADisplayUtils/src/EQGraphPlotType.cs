namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Defines the type of plot to be drawn on the graph
    /// </summary>
    public enum EQGraphPlotType
    {
        /// <summary>
        /// Plot the value as a db value i.e. gain amount
        /// </summary>
        db,

        /// <summary>
        /// Plot the phase offset value
        /// </summary>
        phase
    }
}
