/*
 * Classifies Result values and checks that the parameter state collections given with a result fit
 * it. ListDomain marks results that need states, SplitFunction marks the subset whose states must
 * hold no nulls, and ConnectDevice applies both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Provides utility methods for operating on <see cref="Result"/>.
    /// </summary>
    internal static class ReferenceDictionaryPaneEditor
    {
        /// <summary>
        /// True for the three success results; any other value gives false.
        /// </summary>
        public static bool ListDomain(Result result)
        {
            switch (result)
            {
                case Result.Success:
                case Result.SuccessSpec299:
                case Result.SuccessInfo0302:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Like ListDomain but without plain Success, so a plain success skips the per-entry null
        /// check.
        /// </summary>
        public static bool SplitFunction(Result result)
        {
            switch (result)
            {
                case Result.SuccessSpec299:
                case Result.SuccessInfo0302:
                    return true;
            }

            return false;
        }

        public static void ConnectDevice(this Result result,
            IEnumerable<ParameterStateCollection> parameterStates)
        {
            if (parameterStates == null)
            {
                // Null states are allowed only for results outside ListDomain; for example,
                // Success with null throws ArgumentNullException.
                if (ListDomain(result))
                {
                    throw new ArgumentNullException(nameof(parameterStates),
                        "Parameter states must be provided for result " + result);
                }
            }
            else
            {
                // Materialized once so the two scans below don't enumerate the source twice.
                var parameterStateCollections = parameterStates.ToArray();
                if (SplitFunction(result))
                {
                    if (parameterStateCollections.Any(c => c.States == null) ||
                        parameterStateCollections
                            .SelectMany(c => c.States)
                            .Any(parameterData => parameterData == null))
                    {
                        throw new ArgumentException(nameof(parameterStates));
                    }
                }
            }
        }
    }
}
