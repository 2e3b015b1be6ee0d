/*
 * Expands requested addresses into arrays of validated nodes, one array per routable address,
 * yielded lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static System.FormattableString;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal partial class SolutionTreePaneEditor
    {
        /// <summary>
        /// Because this is an iterator, the null assert and the address check run only when
        /// enumeration starts, not at the call. Any address whose QualifiedTo is at or below
        /// DomainField.Computer throws before anything is yielded.
        /// </summary>
        public IEnumerable<TreeNodeStackPaneEditor[]> ListAspect(IEnumerable<Address> addresses)
        {
            PriroraAssert.Assert(addresses != null, "BuildValidatedAddresses: addresses is null");
            var parentNames = addresses.ToArray();
            if (parentNames.Any(a => a.QualifiedTo <= DomainField.Computer ))
            {
                throw new ArgumentException("One or more addresses are invalid", nameof(addresses));
            }

            foreach (var elsePath in parentNames)
            {
                // An IO address yields one node per nested domain. When it has no nested domains,
                // nothing is yielded for it, not even an empty array.
                if (elsePath.IsIO)
                {
                    var renderSet = lastLock.GetNestedDomains(elsePath);
                    if (renderSet.Length > 0)
                    {
                        yield return renderSet.Select(TestResource).ToArray();
                    }
                }
                else if (elsePath.IsComponent)
                {
                    // A component address yields a one-element array.
                    yield return new TreeNodeStackPaneEditor[]
                    {
                        NavigatePartition(elsePath),
                    };
                }
                else
                {
                    PriroraAssert.Assert(false,
                        "Checked for non-routable addresses before beginning enumeration, but detected non-routable address later");
                }
            }
        }
    }
}
