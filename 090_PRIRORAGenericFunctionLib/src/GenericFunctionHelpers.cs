/*
 * Maps each function in a sequence to its assigner function, lazily through LINQ Select, and keeps
 * nulls for functions that have no assigner yet.
 */
namespace PRIRORA.GenericFunctionLib {
    using System.Collections.Generic;
    using System.Linq;


    public static class GenericFunctionHelpers
    {
        public static IEnumerable<GenericAssignerFunction> GenericAssignerFunctions( this IEnumerable<GenericFunction> genericFunctions )
        {
            return genericFunctions.Select( genericFunction => genericFunction.GenericAssignerFunction );
        }
    }
}
