/*
 * Abstract base for the operations. Each gets an opcode read from its OpCodeAttribute and a
 * multi-part messaging flag that is false unless overridden. A static counter hands out multi-part
 * message ids starting at 1.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Operations
{
    /// <summary>
    /// The base for all PRIRORA ConMon operations.
    /// </summary>
    public abstract class Operation
    {
        #region Protected 

        protected Operation()
        {
        }
        
        #endregion
        
        #region Properties
       
        public virtual UInt32 OpCode
        {
            get
            {
                // Looked up on every read. Without the attribute this throws instead of returning
                // a default opcode.
                var opCodeAttribute = this.GetAttribute<OpCodeAttribute>(false);
                if (opCodeAttribute==null) throw new Exception("Annotate with "+typeof(OpCodeAttribute)+" or override");
                return opCodeAttribute.OpCode;
            }
        }
        
        public virtual bool SupportsMultiPartMessaging
        {
            get { return false; }
        }

        #endregion
        
        #region MultiPart message IDs

        public static UInt32 GetNewMultiPartMessageId()
        {
            // Post-increment returns the current value and then advances it: the first call yields
            // 1, the second 2.
            return ms_MultiPartMessageId++;
        }
        
        private static UInt32 ms_MultiPartMessageId=1;

        #endregion        
    }
}
