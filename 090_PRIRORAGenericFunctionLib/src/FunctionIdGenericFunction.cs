/*
 * Base for generic functions whose value is a FunctionId. It provides a shared value that stands
 * for no function and a typed accessor for the current id.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class FunctionIdGenericFunction : GenericFunction
    {
        protected FunctionIdGenericFunction(FunctionIdValueEventArgs initValue) : base(initValue, false)
        {
        }

        /// <summary>
        /// The new modifier hides an inherited member that has the same name.
        /// </summary>
        new public static readonly FunctionIdValueEventArgs NoFunctionValue = new FunctionIdValueEventArgs(CommonFunctionIds.NoFunctionId);

        public FunctionId CurrentFunctionIdValue => ((FunctionIdValueEventArgs)CurrentValue).FunctionId;
    }
}
