/*
 * Groups what memory-access code needs from its surroundings: a trace source, text encoding, block
 * size and offset, the memory controller and a daisy-chain element.
 */
using System;
using System.Diagnostics;
using System.Text;
using PRIRORA.Severity;


namespace PRIRORA.IODevice.Memory
{
  public interface IMemoryContext
  {
    SeverityTraceSource Trace { get; }
    Encoding TextEncoding { get; }
    uint BlockSize { get; }
    uint BlockOffset { get; }

    /// <summary>
    /// Reference to the memory controller
    /// </summary>
    MemoryController MemoryController { get; }

    IDaisyChainable DaisyChainElement { get; }
  }
}
