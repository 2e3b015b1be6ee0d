/*
 * Rules for which operation results must carry parameter states. Get, Set and Update need a
 * collection list. Set and Update also need every collection's States, and every entry in them, to
 * be non-null. ValidateParameterStates applies both rules and throws ArgumentNullException or
 * ArgumentException. The Arguments constructor that takes a collection list calls it before
 * storing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Implementation
{
    internal static class ResultValidation
    {
        public static bool RequiresParameterStates(Result result)
        {
            switch (result)
            {
                case Result.Get:
                case Result.Set:
                case Result.Update:
                    return true;
                default:
                    return false;
            }
        }

        public static bool RequiresStateData(Result result)
        {
            switch (result)
            {
                case Result.Set:
                case Result.Update:
                    return true;
                default:
                    return false;
            }
        }

        public static void ValidateParameterStates(this Result result,
            IEnumerable<ParameterStateCollection> parameterStates)
        {
            // For results such as None or BadChecksum, a null list passes.
            if (parameterStates == null)
            {
                if (RequiresParameterStates(result))
                {
                    throw new ArgumentNullException("parameterStates",
                        "Parameter states must be provided for result " + result);
                }
            }
            else
            {
                // Materialized once so the two queries below don't enumerate the caller's sequence
                // twice.
                ParameterStateCollection[] states = parameterStates.ToArray();
                if (RequiresStateData(result))
                {
                    // The first check runs before SelectMany, which would throw on a null States.
                    // An empty collection list passes, since Any finds nothing, and Get skips this
                    // block entirely.
                    if ((states.Any(ps => ps.States == null))
                        || states.SelectMany(ps => ps.States).Any(s => s == null))
                    {
                        throw new ArgumentException("parameterStates");
                    }
                }
            }

        }

    }
}
