/*
 * Builds the destination-side collection by running the given validator's ListBuilder over the
 * addresses.
 */
using PRIRORA.IONet;
using System.Collections.Generic;

namespace RoutingEngine
{
  internal sealed class ValidatedDestinations : ValidatedAddresses
  {
    public ValidatedDestinations(DestinationValidator validator, IEnumerable<Address> addresses)
      : base(validator.ListBuilder(addresses))
    {
    }
  }
}
