using System;

namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  ///   Moving window onto memory
  /// </summary>
  public class MemoryWindow
  {
    private readonly uint _end;
    private readonly uint _length;
    private readonly uint[] _memory;
    private readonly uint _start;
    private uint _current;

    public MemoryWindow(uint[] stampedWords, uint startAddress, uint windowSize)
    {
      _start = startAddress;
      _memory = stampedWords;
      _length = windowSize;
      // _end is an absolute index into the array, so the window covers words startAddress to
      // startAddress + windowSize - 1.
      _end = startAddress + windowSize;
      _current = startAddress;
    }

    /// <summary>
    ///   Memory starting address, just for information scenarios
    /// </summary>
    public uint StartAddress
    {
      get { return _start; }
    }

    public uint Remaining
    {
      get { return _end - _current; }
    }

    /// <summary>
    ///   Return 'true' when all stamped words in the window have a header Id matching 'expectedHeaderId'
    /// </summary>
    public bool ValidateAgainstHeaderId(ushort expectedHeaderId, uint maxSizeOfWindow)
    {
      // The limit is the smaller of maxSizeOfWindow and _end. An empty window always
      // validates.
      var limit = Math.Min(maxSizeOfWindow, _end);
      for (var address = _start; address < limit; address++)
      {
        if (_memory[address].GetHeaderId() != expectedHeaderId)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    ///   Move the current pointer by 'count' restricted by the end or start of the window
    /// </summary>
    /// <returns>The amount moved</returns>
    public int Move(int count)
    {
      var newPosition = (long) _current + count;
      if (newPosition >= _end)
      {
        // When moving to the end, the amount returned is the words left.
        var amountShort = _end - _current;
        _current = _end;
        return (int) amountShort;
      }
      if (newPosition < _start)
      {
        // When clamped at the start, the distance is returned as a positive number even though the
        // move was backwards.
        var amountLong = _current - _start;
        _current = _start;
        return (int) amountLong;
      }
      _current = (uint) newPosition;
      return count;
    }

    /// <summary>
    ///   Reads the value at the current position.
    /// </summary>
    public uint GetCurrent()
    {
      // Reading once the window is used up throws rather than reading past it.
      if (_current == _end)
      {
        throw new InvalidOperationException("All values in the window have been got already");
      }

      return _memory[_current];
    }

    /// <summary>
    ///   Takes up to 'maxCount' of the remaining words on the window and advances the marker past them.
    /// </summary>
    public uint Take(uint maxCount, out uint[] buffer)
    {
      var countToCopy = Math.Min(Remaining, maxCount);
      if (countToCopy == 0)
      {
        // When nothing is left to take, buffer is null, not an empty array.
        buffer = null;
        return 0;
      }
      buffer = new uint[countToCopy];
      Array.Copy(_memory, _current, buffer, 0, countToCopy);
      _current += countToCopy;
      return countToCopy;
    }

    // ToString is overridden for the sake of diagnostics
    public override string ToString()
    {
      return string.Format("MemoryWindow [start: {0}][length: {1}][current: {2}]", _start, _length, _current);
    }

    /// <summary>
    ///   Returns the entire memory block being viewed by the window
    /// </summary>
    public uint[] GetMemory()
    {
      // Returns the array itself, covering all of it, not only the window.
      return _memory;
    }
  }
}
