namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The name of the function that holds the application view display list (003's application view controller
    /// makes it; 167's time display swapper follows it).
    /// </summary>
    public enum ApplicationViewDisplayFunctionId
    {
        ApplicationViewDisplayFunction,
    }
}
