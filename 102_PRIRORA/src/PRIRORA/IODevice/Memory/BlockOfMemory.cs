using System;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  ///   An physical or logical object that has a designated region of memory
  /// </summary>
  public abstract class BlockOfMemory : HardwareObject, ILocallyAddressable
  {
    /// <summary>
    ///   Context describes the environment that the memory block is nested within
    /// </summary>
    public interface IContext
    {
      SeverityTraceSource Trace { get; }

      bool CanWriteToMemory { get; }

      IReadsMemory MemoryReader { get; }
      IWritesMemory MemoryWriter { get; }
    }

    private readonly uint _localAddress; // the address within the parent object.

    private IContext _context;

    /// <summary>
    ///   The number of words that the memory block contains
    /// </summary>
    public abstract ushort MaxWords { get; }

    public abstract ushort HandleMemoryChanged(MemoryWindow memoryWindow, uint localAddress);

    protected BlockOfMemory(IContext context, uint localAddress)
    {
      // The context may be null, as with the empty blocks; the members below then return null or
      // false.
      Context = context;
      _localAddress = localAddress;
    }

    public IContext Context
    {
      get { return _context; }
      private set { _context = value; }
    }

    public SeverityTraceSource Trace
    {
      get { return Context == null ? null : Context.Trace; }
    }

    public IReadsMemory MemoryReader
    {
      get { return Context == null ? null : Context.MemoryReader; }
    }

    public IWritesMemory MemoryWriter
    {
      get { return Context == null ? null : Context.MemoryWriter; }
    }

    public bool CanBeWrittenTo
    {
      get { return Context != null && Context.CanWriteToMemory; }
    }

    #region ILocallyAddressable Members

    public uint LocalAddress
    {
      get { return _localAddress; }
    }

    #endregion

    /// <summary>
    /// Compares only the shorter length, so arrays with different lengths but the same common
    /// prefix count as equal.
    /// </summary>
    public static bool AreDifferent(ushort[] first, ushort[] second)
    {
      for (var i = 0; i < first.Length && i < second.Length; i++)
      {
        if (first[i] != second[i])
        {
          return true;
        }
      }
      return false;
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // Release some things and tell any dependents that they must no longer use this object
          Context = null;
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
  }
}
