using PRIRORA.NetworkTypes;
using ApplicationViewControllerArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs;

namespace PRIRORA.ApplicationViewController.Data
{
    /// <summary>
    /// View for handling applications controlling their own visibility
    /// </summary>
    public class ApplicationViewVisibilityViewModel : ApplicationViewBaseViewModel
    {
        /// <summary>
        /// Our constructor
        /// </summary>
        /// <param name="uniqueId"></param>
        public ApplicationViewVisibilityViewModel(long uniqueId) : base(uniqueId)
        {
        }

        #region publicly exposed functionality
        /// <summary>
        /// Set the visibility status of the application
        /// </summary>
        /// <param name="view"></param>
        /// <param name="screenId"></param>
        /// <param name="visibility">true for visible, false for hidden</param>
        public void UpdateApplicationVisibility(ScreenViewMenuRootItem view, ScreenID screenId, bool visibility)
        {
            // Nothing is sent if the assigner control has not been attached.
            if (EventAssignerControl != null)
            {
                ApplicationViewControllerArgs.ApplicationViewVisibilityValueEventArgs eventArgs = new ApplicationViewControllerArgs.ApplicationViewVisibilityValueEventArgs(AppUniqueId, view, visibility,screenId);
                EventAssignerControl.Send(eventArgs);
            }
        }
        #endregion
    }
}
