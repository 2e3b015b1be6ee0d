/*
 * Builds the source-side collection by running the given validator's ListBuilder over the
 * addresses.
 */
using PRIRORA.IONet;
using System.Collections.Generic;
namespace RoutingEngine
{
  internal sealed class ValidatedSources : ValidatedAddresses
  {
    public ValidatedSources(SourceValidator validator, IEnumerable<Address> addresses)
      : base(validator.ListBuilder(addresses))
    {
    }
  }
}
