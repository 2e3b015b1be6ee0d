using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class extends the <see cref="PageOptionsPaneEditor{TActionHost}"/> class by implementing the
    /// input action method <see cref="ExitTemplate(int,out PRIRORA.TalbeVik.InputActionLib.InputAction.FireHandler)"/>.
    /// </summary>
    /// <typeparam name="TInputAction">The type of the input action.</typeparam>
    internal abstract class AddinLoaderPaneEditor<TInputAction>
        : PageOptionsPaneEditor<TInputAction>
        where TInputAction : InputAction
    {
        /// <summary>
        /// Removes the input action with the corresponding UID, and returns the fire handler.
        /// </summary>
        /// <param name="uid">The UID.</param>
        /// <param name="fireHandler">The fire handler.</param>
        public void ExitTemplate(int uid, out InputAction.FireHandler fireHandler)
        {
            // The handler is read before removal, since the action is no longer reachable by uid
            // afterwards.
            TInputAction action = ListEmulator(uid);
            if (action == null)
            {
                // An unknown uid yields a null handler and removes nothing.
                fireHandler = null;
                return;
            }
            fireHandler = action.GetFireHandler();
            ExitTemplate(uid);
        }
    }

}
