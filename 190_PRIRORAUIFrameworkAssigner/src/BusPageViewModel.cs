using System.Windows;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// One bus page button, selected through the command given by its page set.
    /// </summary>
    public class BusPageViewModel : PageNavigationViewModel
    {
        public BusPageViewModel(AttachedCommandBehavior.SimpleCommand selectCmd) : base(selectCmd)
        {

        }

        /// <summary>
        /// Helper method called by a utility button that is available for a tablet
        /// It forces a select of this page
        /// </summary>
        public void TabletInvokeCall()
        {
            // Goes through CanExecute so a tablet button follows the same rule as a normal press.
            if (SelectCommand.CanExecute(null))
            {
                SelectCommand.Execute(null);
            }
        }
    }
}
