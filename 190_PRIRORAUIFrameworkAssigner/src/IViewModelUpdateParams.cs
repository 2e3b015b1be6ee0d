namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Defines a parameter object with control over view model updates
    /// </summary>
    public interface IViewModelUpdateParams
    {
        /// <summary>
        /// True to update the view model at low dispatcher priority.
        /// </summary>
        bool UseLowPriorityDispatcherUpdates();
    }
}
