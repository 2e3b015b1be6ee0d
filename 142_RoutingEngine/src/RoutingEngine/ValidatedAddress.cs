/*
 * Mutable holder pairing an address with the routing Result found for it, as AddressValidator
 * produces.
 */
using System.Text;
using PRIRORA.RoutingEngine;
namespace RoutingEngine
{
  internal class ValidatedAddress
  {
    private PRIRORA.IONet.Address address;
    private Result result;
    public PRIRORA.IONet.Address Address
    {
      get
      {
        return address;
      }
      set
      {
        address = value;
      }
    }
    public Result Result
    {
      get
      {
        return result;
      }
      set
      {
        result = value;
      }
    }
    /// <summary>
    /// Formats as the address followed by the result in brackets, for example "address [Ok]".
    /// </summary>
    public override string ToString()
    {
      return new StringBuilder().Append(Address).Append(" [").Append(Result).Append("]").ToString();
    }
  }
}
