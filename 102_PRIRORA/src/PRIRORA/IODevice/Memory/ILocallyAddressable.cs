/*
 * Declares a local address and a word-count limit for an addressable item.
 */
using System;


namespace PRIRORA.IODevice.Memory
{
  public interface ILocallyAddressable
  {
    uint LocalAddress { get; }
    ushort MaxWords { get; }
  }
}
