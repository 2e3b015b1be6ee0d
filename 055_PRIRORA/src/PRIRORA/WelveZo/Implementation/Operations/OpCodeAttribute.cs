/*
 * Attribute that stores a fixed 32-bit opcode for an operation class. Operation.OpCode reads it
 * back, so each concrete operation must either carry it or override OpCode.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Operations
{
    /// <summary>
    /// OpCode attribute applied to an operation.
    /// </summary>
    public class OpCodeAttribute : Attribute
    {
        #region Constructors

        public OpCodeAttribute(UInt32 opCode)
        {
            m_opCode = opCode;
        }

        #endregion
        #region Properties

        public UInt32 OpCode
        {
            get
            {
                return m_opCode;
            }
        }
        
        #endregion

        #region Private

        /// <summary>
        /// Set once in the constructor and read-only afterwards.
        /// </summary>
        private readonly UInt32 m_opCode;

        #endregion       
        
    }   // class OpCodeAttribute
}
