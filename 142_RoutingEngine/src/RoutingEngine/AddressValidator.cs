/*
 * Turns a list of addresses into arrays of validated addresses, each carrying a routing Result for
 * a given client. ListBuilder rejects the whole input if any address is below IO qualification,
 * then yields one array per address: an IO address expands to one entry per nested domain, and a
 * component address gives a single entry. Each entry comes from BuildValidatedAddress, which
 * resolves the domain through the redirector and aliasing, checks the client's permission through
 * RoutingClientRegistry, and leaves the capacity check to the subclass. Subclasses also supply the
 * results used for unknown addresses and refused permission.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Validation;
using PRIRORA.UtilsLib;
namespace RoutingEngine
{
  internal abstract class AddressValidator : DisposableObject
  {
    /// <summary>
    /// Result a subclass reports when an address resolves to no domain.
    /// </summary>
    protected abstract Result UnknownAddressResult { get; }
    /// <summary>
    /// Result a subclass reports when the client's validation lacks the Permitted flag for the
    /// resolved domain.
    /// </summary>
    protected abstract Result NoPermissionResult { get; }
    private DomainsManager domainsManager;
    /// <summary>
    /// Built once from the client host and reused for every permission check.
    /// </summary>
    private readonly Address clientAddress;
    private PRIRORA.RoutingEngine.Router router;
    protected AddressValidator(PRIRORA.RoutingEngine.Router router, HostID clientHost)
    {
      Router = router;
      domainsManager = NetManager.Instance.Domains;
      clientAddress = new Address(clientHost);
    }
    protected PRIRORA.RoutingEngine.Router Router
    {
      get
      {
        return router;
      }
      private set
      {
        router = value;
      }
    }
    /// <summary>
    /// Being an iterator, none of this body runs until enumeration starts, so the null assert and
    /// the qualification check fire then rather than at the call. ToArray makes the check and the
    /// loop see the same addresses.
    /// </summary>
    public IEnumerable<ValidatedAddress[]> ListBuilder(IEnumerable<Address> addresses)
    {
      PriroraAssert.Assert(addresses != null, "BuildValidatedAddresses: addresses is null");
      var addressArray = addresses.ToArray();
      // Throws before any array is yielded, so a caller never receives a partial result for an
      // input with a bad address.
      if (addressArray.Any(address => (address.QualifiedTo < Qualification.IO))) throw new ArgumentException("One or more addresses are invalid", "addresses");
      foreach (var address in addressArray)
      {
        if (address.IsIO)
        {
          var nestedDomains = domainsManager.GetNestedDomains(address, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.None, Signals.None);
          // An IO address with no nested domains yields an empty array, so there is still one
          // array per input.
          yield return nestedDomains.Select(BuildValidatedAddressForDomain).ToArray();
        }
        else if (address.IsComponent)
        {
          yield return new[] { BuildValidatedAddress(address) };
        }
        else
        {
          PriroraAssert.Assert(false, "Checked for non-routable addresses before beginning enumeration, but detected non-routable address later");
        }
      }
    }
    /// <summary>
    /// The unknown-address result keeps the original component address; every other result carries
    /// the resolved domain's address, which can differ from the input after redirection or
    /// aliasing.
    /// </summary>
    private ValidatedAddress BuildValidatedAddress(Address componentAddress)
    {
      PriroraAssert.Assert(componentAddress.QualifiedTo == Qualification.Component, "BuildValidatedAddress: componentAddress.QualifiedTo is not DomainField.Component");
      Result result;
      var domain = ResolveDomain(componentAddress);
      if (domain == null)
      {
        Router.Trace.TraceEvent(TraceEventType.Verbose, 0, "'{0}' is unavailable for routing.", componentAddress);
        result = UnknownAddressResult;
        return new ValidatedAddress
        {
          Address = componentAddress,
          Result = result,
        };
      }
      // An offline domain is only traced; validation carries on and it can still be permitted.
      if (domain.NetStatus != NetworkStatus.Online)
      {
        Router.Trace.TraceEvent(TraceEventType.Verbose, 0, "'{0}' is not online", domain.ToDecoratedString());
      }
      var domainAddress = domain.Address;
      var validator = RoutingClientRegistry.AuthenticateClientWithRespectToAddress(clientAddress, domainAddress);
      // Any validation result without the Permitted bit is refused, whatever other bits it has.
      if (!validator.Result.HasBitFlag(ValidationCodes.Permitted))
      {
        result = NoPermissionResult;
        Router.Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Client {0} does not have permission to make route for address {1}. Result: {2}", clientAddress.ToDecoratedString(), domainAddress, result));
        return new ValidatedAddress
        {
          Address = domainAddress,
          Result = result,
        };
      }
      // Capacity is checked only after permission passes; the validator is passed on so the
      // subclass can use it.
      result = CheckDomainCapacity(domain, validator);
      return new ValidatedAddress
      {
        Address = domainAddress,
        Result = result,
      };
    }
    /// <summary>
    /// Applies the redirector first, then follows any alias: a component alias is looked up
    /// directly, and any other alias takes its first subdomain, giving null when there are none.
    /// </summary>
    private Domain ResolveDomain(Address address)
    {
      var redirected = domainsManager.Redirector.GetRedirectedDomain(address);
      if (redirected == null) return null;
      var alias = redirected.Aliasing;
      if (alias == Domain.NoAlias) return redirected;
      if (alias.IsComponent) return domainsManager.GetDomain(alias);
      return domainsManager.GetSubDomains(alias, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.None, Signals.None).FirstOrDefault();
    }
    /// <summary>
    /// References are cleared only on managed disposal, and the base Dispose runs through finally
    /// even if clearing throws.
    /// </summary>
    protected override void Dispose(bool canDisposeManagedResources)
    {
      try
      {
        if (canDisposeManagedResources)
        {
          Router = null;
          domainsManager = null;
        }
      }
      finally
      {
        base.Dispose(canDisposeManagedResources);
      }
    }
    protected abstract Result CheckDomainCapacity(Domain domain, PRIRORA.RoutingEngine.Validation.ClientValidator validator);
    /// <summary>
    /// Used as a method group in ListBuilder so each nested domain is validated by its own address.
    /// </summary>
    private ValidatedAddress BuildValidatedAddressForDomain(Domain domain)
    {
      return BuildValidatedAddress(domain.Address);
    }
  }
}
