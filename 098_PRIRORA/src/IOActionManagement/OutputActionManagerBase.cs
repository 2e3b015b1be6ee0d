/*
 * Narrows ActionRegistry to output actions so the per-type output registries can derive from it.
 */
using PRIRORA.TalbeVik.OutputActionLib;

namespace IOActionManagement
{
    internal abstract class OutputActionManagerBase<U> :
        ActionRegistry<U>
        where U : OutputAction
    {
        protected OutputActionManagerBase()
        { }
    }
}
