/*
 * Constructing it creates a patch file browser function named PatchRoutingFileBrowserFunction with
 * Caption regularity, id 0 and sub-id 0, keeping no reference to it.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.PatchRouting
{
    public class PatchRoutingInit
    {
        public PatchRoutingInit()
        {
            new global::PatchRouting.PatchFileBrowserFunction(
                "PatchRoutingFileBrowserFunction",
                AssignerRegularity.Caption,
                0,
                0);
        }
    }
}
