/*
 * Operation with opcode 3 and default result Update. It is the one operation among these that
 * supports multi-part messaging and carries a result code.
 */
namespace PRIRORA.WelveZo.Implementation.Operations
{
    // 0000000003 UpdateParam [SSD.MA.+C.....UT-X42].
    [OpCode(3)]
    public sealed class UpdateParameterOperation : ParameterOperation
    {
        #region Properties

        public override bool SupportsMultiPartMessaging
        {
            get
            {
                return true;
            }
        }

        public override Result DefaultResult
        {
            get
            {
                return Result.Update;
            }
        }
        
        public override bool ContainsResultCode
        {
            get
            {
                // Set and request operations keep the ParameterOperation default of false.
                return true;
            }
        }

        #endregion
    }
}
