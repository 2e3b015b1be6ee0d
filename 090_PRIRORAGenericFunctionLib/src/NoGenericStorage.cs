using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    // This storage makes the associated function a good citizen, but means that where it is used the
    //  function cannot be remembered as part of a memento.
    public class NoGenericStorage : GenericStorage
    {
        /// <summary>
        /// The function is ignored, so nothing about it is stored.
        /// </summary>
        public NoGenericStorage(GenericFunction genericFunction)
        {
            // Do not process the parameter function.
        }

        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            // no op
        }
    }
}
