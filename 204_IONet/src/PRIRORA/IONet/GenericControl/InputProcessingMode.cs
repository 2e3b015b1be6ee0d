namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// How a value that a controller's function applies came about, which decides whether it is
    /// requested of the parameter (see <see cref="ParameterController"/>).
    /// </summary>
    public enum InputProcessingMode
    {
        /// <summary>The function's own value changed.</summary>
        FunctionUpdate,

        /// <summary>The function is a grouping master and updated as one.</summary>
        MasterSlaveGroupingMasterFunctionUpdate,
    }
}
