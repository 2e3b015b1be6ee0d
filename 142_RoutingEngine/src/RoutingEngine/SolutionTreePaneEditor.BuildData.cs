/*
 * Turns a component address into a validated node. The address is resolved through redirection and
 * aliasing, the host client's permission on the resolved domain is checked, and the outcome
 * becomes the node's Result. Subclasses supply the Result for each refusal and decide the
 * permitted case in PublishBuilder.
 */
using System;
using System.Diagnostics;
using System.Linq;

using static System.FormattableString;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Validation;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal partial class SolutionTreePaneEditor
    {
        /// <summary>
        /// The node carries the resolved domain's address, which can differ from the input after
        /// redirection or aliasing. Only the unresolved case keeps componentAddress.
        /// </summary>
        private TreeNodeStackPaneEditor NavigatePartition(Address componentAddress)
        {
            PriroraAssert.Assert(componentAddress.QualifiedTo == DomainField.Component, "BuildValidatedAddress: componentAddress.QualifiedTo is not DomainField.Component");

            Result result;

            var domain = CheckAction(componentAddress);
            if (domain == null)
            {
                Router.Trace.TraceEvent(TraceEventType.Verbose, 0, "'{0}' is unavailable for routing.", componentAddress);
                result = ClearDatabase;

                return new TreeNodeStackPaneEditor
                {
                    Address = componentAddress,
                    Result = result,
                };
            }

            // An offline domain is only traced; validation continues as for an online one.
            if (domain.NetStatus != NetworkStatus.Online)
            {
                Router.Trace.TraceEvent(TraceEventType.Verbose, 0, "'{0}' is not online", domain.ToDecoratedString());
            }

            var destAddress = domain.Address;
            // Authenticates the client address built from the host ID against the resolved
            // address. Any result without the Permitted bit is refused with CloseDatabase.
            var destValidator = RoutingClientRegistry.AuthenticateClientWithRespectToAddress(filterInitialized, destAddress);
            if (!destValidator.Result.HasBitFlag(ValidationCodes.Permitted))
            {
                result = CloseDatabase;
                Router.Trace.TraceEvent(TraceEventType.Verbose, 0,
                    $"Client {filterInitialized.ToDecoratedString()} does not have permission to make route for address {destAddress}. Result: {result}");
                return new TreeNodeStackPaneEditor
                {
                    Address = destAddress,
                    Result = result,
                };
            }

            result = PublishBuilder(domain, destValidator);

            return new TreeNodeStackPaneEditor
            {
                Address = destAddress,
                Result = result,
            };
        }

        /// <summary>
        /// Follows the redirector first. A domain with no alias is returned as it is, and a
        /// component alias is looked up directly. Any other alias yields its first subdomain, or
        /// null when it has none.
        /// </summary>
        private Domain CheckAction(Address addressToCheck)
        {
            var targetPath = lastLock.Redirector.GetRedirectedDomain(addressToCheck);
            if (targetPath == null)
            {
                return null;
            }

            var aliasAddress = targetPath.Aliasing;

            if (aliasAddress == Domain.NoAlias)
            {
                return targetPath;
            }

            if (aliasAddress.IsComponent)
            {
                return lastLock.GetDomain(aliasAddress);
            }

            return lastLock.GetSubDomains(aliasAddress).FirstOrDefault();
        }
    }
}
