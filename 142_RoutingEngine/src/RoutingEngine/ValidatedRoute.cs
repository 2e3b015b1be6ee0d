/*
 * Pairs a validated source with a validated destination and derives whether the pair may be
 * routed. PairByPosition zips the flattened sources and destinations, so the nth source pairs with
 * the nth destination and any surplus entries on the longer side are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
namespace RoutingEngine
{
  internal class ValidatedRoute : INetDecoratable
  {
    private ValidatedAddress source;
    private ValidatedAddress dest;
    public ValidatedAddress Source
    {
      get
      {
        return source;
      }
      private set
      {
        source = value;
      }
    }
    public ValidatedAddress Dest
    {
      get
      {
        return dest;
      }
      private set
      {
        dest = value;
      }
    }
    public bool ExitXmlFileAndDeleteImage
    {
      get
      {
        // True only when the source is Ok and the destination is either Ok or replaces an existing
        // route; a missing side gives false.
        if (Source == null || Dest == null) return false;
        return (Source.Result == Result.Ok) && ((Dest.Result == Result.Ok) || DestReplacesExistingRoute);
      }
    }
    public bool DestReplacesExistingRoute
    {
      get
      {
        return (Dest != null) && (Dest.Result == Result.ReplacesExistingRoute);
      }
    }
    public static IEnumerable<ValidatedRoute> PairByPosition(ValidatedSources sources, ValidatedDestinations dests)
    {
      PriroraAssert.Assert(sources != null);
      PriroraAssert.Assert(dests != null);
      return sources.FlattenedAddresses.Zip(dests.FlattenedAddresses, (sourceAddress, destAddress) => new ValidatedRoute
      {
        Source = sourceAddress,
        Dest = destAddress
      });
    }
    public override string ToString()
    {
      return new StringBuilder().Append("ValidatedAddressPair ").Append("[" + Source + "]").Append("[" + Dest + "]").ToString();
    }
    public string ToDecoratedString(DecoratedStringFlags flags)
    {
      // Shows the domains looked up from both addresses, so unlike ToString it needs both Source
      // and Dest set.
      return new StringBuilder().Append("ValidatedAddressPair ").Append("[" + NetManager.Instance.Domains.Lookup(Source.Address) + "]").Append("[" + NetManager.Instance.Domains.Lookup(Dest.Address) + "]").ToString();
    }
  }
}
