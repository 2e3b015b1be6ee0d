/*
 * Base class that meets IHasActionLinkableFunctions by reporting an empty sequence, so classes
 * derived from it expose no action-linkable assigner functions.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.GenericFunctionLib;

namespace GenericFunction
{
    internal abstract class EmptyActionLinkableFunctions : IHasActionLinkableFunctions
    {
        protected EmptyActionLinkableFunctions()
        {
        }

        public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions => Enumerable.Empty<GenericAssignerFunction>();
    }
}
