/*
 * Sends a tile delete request for a given container through EventAssignerControl, and does nothing
 * while no control exists.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class TileDeleteContainerAssignerControlViewModel : AssignerControlViewModel
    {
        public void RequestDelete(TileDeleteContainer container)
        {
            if (EventAssignerControl == null) return;

            EventAssignerControl.Send(new TileDeleteContainerValueEventArgs(container));
        }
    }
}
