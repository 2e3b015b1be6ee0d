using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework.Assigner;
using ApplicationViewControllerArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs;

namespace PRIRORA.ApplicationViewController.Data
{
    /// <summary>
    /// View model for a new application view registering itself with VC
    /// </summary>
    public class ApplicationViewSetupViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Our simple constructor
        /// </summary>
        public ApplicationViewSetupViewModel()
        {
        }

        /// <summary>
        /// Start apps registration for use on this system
        /// </summary>
        /// <param name="view"></param>
        public void NotifyApplicationViewController(ScreenViewMenuRootItem view)
        {
            // Without an attached assigner control the request is silently dropped.
            if (EventAssignerControl != null)
            {
                ApplicationViewControllerArgs.ApplicationViewSetupValueEventArgs eventArgs = new ApplicationViewControllerArgs.ApplicationViewSetupValueEventArgs(view);
                EventAssignerControl.Send(eventArgs);
            }
        }
    }
}
