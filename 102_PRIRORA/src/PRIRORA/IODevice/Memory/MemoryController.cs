/*
 * Keeps a 1024-word local cache for each daisy chain element of one memory bank and reports
 * changes to a single listener. Writes from callers are range-checked and handed to the derived
 * SendValidatedData. UpdateMemory copies incoming data into the cache and then notifies the
 * listener. SetListener swaps the listener and at once replays the full contents of every element.
 * Listener calls are made while holding _lockable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IODevice.Memory
{
  public abstract class MemoryController
  {
    public interface IListener
    {
      void MemoryChangeHandler(int daisyChainIndex, int address, int count, uint[] changedMemory);
    }

    public const int MemorySize = 1024;
    private readonly int _index;
    private readonly object _lockable = new object();
    private readonly Dictionary<int, uint[]> _memory;
    private IListener _listener;


    protected MemoryController(int memoryNum, int daisyChainCount)
    {
      _index = memoryNum;
      // One zeroed array for each index from 0 to daisyChainCount - 1; the set of keys never
      // changes after construction.
      _memory = Enumerable.Range(0, daisyChainCount).ToDictionary(i => i, i => new uint[MemorySize]);
    }

    public int Index
    {
      get { return _index; }
    }

    public void SetListener(IListener listener)
    {
      lock (_lockable)
      {
        _listener = listener;
        // The new listener receives the full contents of every element at once, so it starts in
        // step with the cache.
        NotifyListeners();
      }
    }

    public void RefreshListener()
    {
      lock (_lockable)
      {
        NotifyListeners();
      }
    }

    /// <summary>
    ///   Write new memory to the device specified by daisy chain index
    /// </summary>
    public void SetMemory(int daisyChainIndex, int address, ushort[] data)
    {
      if (!_memory.ContainsKey(daisyChainIndex))
      {
        throw new ArgumentException("Invalid daisy chain index", "daisyChainIndex");
      }

      if (address >= MemorySize)
      {
        throw new ArgumentException("Address is out of range", "address");
      }

      if ((address + data.Length) > MemorySize)
      {
        throw new ArgumentException("Block of data is too long", "data");
      }

      // The local cache is not changed here; it changes only through UpdateMemory.
      SendValidatedData(daisyChainIndex, address, data);
    }

    protected abstract void SendValidatedData(int daisyChainIndex, int address, ushort[] data);

    /// <summary>
    ///   Read memory from the device specified by daisy chain index
    /// </summary>
    public uint[] GetMemory(int daisyChainIndex, int address, int length)
    {
      if (!_memory.ContainsKey(daisyChainIndex))
      {
        throw new ArgumentException("Invalid daisy chain index", "daisyChainIndex");
      }

      if (address >= MemorySize)
      {
        throw new ArgumentException("Address is out of range", "address");
      }

      if ((address + length) > MemorySize)
      {
        throw new ArgumentException("Length is too big", "length");
      }

      var currentMem = _memory[daisyChainIndex];
      var result = new uint[length];
      // BlockCopy counts bytes, 4 per uint. Address 10 with length 5 copies bytes 40 to 59 into a
      // new array, so callers get a copy, not the cache.
      var srcOffset = address*4;
      var byteCount = length*4;
      Buffer.BlockCopy(currentMem, srcOffset, result, 0, byteCount);
      return result;
    }

    /// <summary>
    ///   Write 'updatedMemory' to the device specified by daisy chain index
    /// </summary>
    public void UpdateMemory(int daisyChainIndex, int localStartingAddress, int count, uint[] updatedMemory)
    {
      if (!_memory.ContainsKey(daisyChainIndex))
      {
        throw new ArgumentException("Invalid daisy chain index", "daisyChainIndex");
      }

      var currentMem = _memory[daisyChainIndex];
      var byteCount = count*4;
      var dstOffset = localStartingAddress*4;
      // Same byte arithmetic as GetMemory. The listener then receives the entire cache array for
      // that element, along with the start and count of the changed part.
      Buffer.BlockCopy(updatedMemory, 0, currentMem, dstOffset, byteCount);

      NotifyListener(daisyChainIndex, localStartingAddress, count, currentMem);
    }

    /// <summary>
    ///   Notify the memory change listener of changed memory
    /// </summary>
    private void NotifyListener(int daisyChainIndex, int localStartingAddress, int count, uint[] changed)
    {
      lock (_lockable)
      {
        if (_listener != null)
        {
          _listener.MemoryChangeHandler(daisyChainIndex, localStartingAddress, count, changed);
        }
      }
    }

    /// <summary>
    ///   Notify the memory change listener of the full contents
    /// </summary>
    private void NotifyListeners()
    {
      // Both callers hold _lockable, so the listener cannot change during the loop.
      if (_listener == null)
      {
        return;
      }

      foreach (var mem in _memory)
      {
        // Each element is reported as starting at address 0 and covering all MemorySize words.
        _listener.MemoryChangeHandler(mem.Key, /*localStartingAddress*/ 0, MemorySize, mem.Value);
      }
    }
  }
}
