/*
 * Builds a fixed set of seven operation instances once, on first access through a Lazy singleton,
 * and indexes them both by opcode and by runtime type. Callers use TryGetOperation to map an
 * incoming opcode or an operation class to its shared instance; enumeration yields those same
 * instances. Construction fails with ApplicationException if two operations share an opcode or a
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.WelveZo.Implementation.Operations
{
    /// <summary>
    /// Creating an operation out of a message
    /// ([opcode]+[...])-->Operation
    /// Validates that operations may be uniquely determined from their type or opcode. 
    /// </summary>
    public sealed class OperationContainer : IEnumerable<Operation>
    {

        #region Constructor
        
        private OperationContainer()
        {
            // The listed classes carry opcodes 0 to 6 with no repeats, so a new operation must be
            // added here with an unused opcode.
            Operation[] operations = {
                                         new EchoOperation(),
                                         new NoOperation(),
                                         new RequestParameterOperation(),
                                         new SetParameterOperation(),
                                         new SpiReadOperation(),
                                         new SpiWriteOperation(),
                                         new UpdateParameterOperation()
                                     };
            try
            {
                // ToDictionary throws ArgumentException on a repeated key; two classes both marked
                // [OpCode(4)] would fail here. The type map is built from the opcode map's values,
                // so both maps hold the same instances.
                m_OpCodeToOperation = operations.ToDictionary(operation => operation.OpCode);
                m_TypeToOperation = m_OpCodeToOperation.Values.ToDictionary(operation => operation.GetType());
            }
            catch (ArgumentException e)
            {
                // Because Lazy caches a constructor exception in its default mode, every later
                // access to Instance rethrows this.
                throw new ApplicationException("Failed to init PRIRORA ConMon message handler due to discovered operations", e);
            }
        }
        
        /// <summary>
        /// Default Lazy settings run the constructor once, thread-safely, on first access.
        /// </summary>
        private static readonly Lazy<OperationContainer> ms_Instance = new Lazy<OperationContainer>(()=>new OperationContainer());
        
        public static OperationContainer Instance {
            get { return ms_Instance.Value; }
        }
        
        #endregion

        #region Operation factory

        public bool TryGetOperation(Type operationType, out Operation operation)
        {
            // Exact type match only: asking for a base type such as ParameterOperation finds
            // nothing.
            return m_TypeToOperation.TryGetValue(operationType,out operation);
        }
        
        public bool TryGetOperation(UInt32 opCode, out Operation operation)
        {
            return m_OpCodeToOperation.TryGetValue(opCode, out operation);
        }
        
        #endregion
        #region IEnumerable<Operation>

        public IEnumerator<Operation> GetEnumerator()
        {
            // Order follows dictionary enumeration and is not guaranteed to match the list in the
            // constructor.
            return m_TypeToOperation.Values.GetEnumerator();
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
        
        #region Private

        private readonly Dictionary<UInt32,Operation> m_OpCodeToOperation;
        private readonly Dictionary<Type,Operation> m_TypeToOperation;

        #endregion
        
    }   // class OperationContainer
}
