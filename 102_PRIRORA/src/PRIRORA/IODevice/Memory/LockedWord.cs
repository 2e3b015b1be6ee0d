/*
 * A memory word pinned to a fixed value. Matching words read from memory are ignored; any other
 * word triggers a write-back of the fixed value and a warning trace.
 */
using System;

namespace PRIRORA.IODevice.Memory
{
  public sealed class LockedWord : WordInMemory
  {
    private readonly ushort _value;

    public LockedWord(BlockOfMemory.IContext context, uint localAddress, ushort value) : base(context, localAddress)
    {
      _value = value;
    }

    public override ushort Value
    {
      get { return _value; }
    }

    protected override void ProcessNewWordFromMemory(ushort newWord)
    {
      if (newWord == _value)
      {
        return;
      }

      // A failed write-back logs its own warning before the general correction warning.
      if (!WriteCurrentValueToMemory())
      {
        Context.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                                  "Unable to correct word at locked address {0}", LocalAddress);
      }
      // For tracing poor functioning
      Context.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                                "Corrected word at locked address {0}", LocalAddress);
    }
  }
}
