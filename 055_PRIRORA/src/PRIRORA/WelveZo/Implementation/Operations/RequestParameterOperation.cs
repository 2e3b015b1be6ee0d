/*
 * Operation with opcode 2 whose default result is Get. Unlike the base, it reports that it carries
 * no parameter data.
 */
namespace PRIRORA.WelveZo.Implementation.Operations
{
    // 0000000002 RequestParam [......MA.+C.....-----].
    [OpCode(2)]
    public sealed class RequestParameterOperation : ParameterOperation
    {
        #region Properties

        public override Result DefaultResult
        {
            get
            {
                return Result.Get;
            }
        }
    
        public override bool ContainsParameterData
        {
            get
            {
                // Matches ResultValidation, where Get needs parameter state collections but not
                // their state data.
                return false;
            }
        }
        
        #endregion

    }   // class RequestParameterOperation
}
