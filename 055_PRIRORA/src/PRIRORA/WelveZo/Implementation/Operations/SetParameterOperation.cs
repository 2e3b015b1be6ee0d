/*
 * Operation with opcode 1 whose default result is Set. It keeps the base's true parameter data
 * flag and has no result code.
 */
namespace PRIRORA.WelveZo.Implementation.Operations
{
    // 0000000001 SetParam [......MA.+C.....CT--R].
    [OpCode(1)]
    public sealed class SetParameterOperation : ParameterOperation
    {
        #region Properties

        public override Result DefaultResult
        {
            get
            {
                // Set is one of the results ResultValidation requires to carry non-null state
                // data.
                return Result.Set;
            }
        }

        #endregion
    
    }   // class SetParameterOperation
}
