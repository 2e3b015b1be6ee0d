/*
 * Holds an output regularity paired with a cross-point function. Both are set once in the
 * constructor and are read-only from outside.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib 
{
    public class QueryCrossPoint
    {
        public QueryCrossPoint(AssignerRegularity regularityOut, CrossPointFunction function)
        {
            RegularityOut = regularityOut;
            Function = function;
        }

        public AssignerRegularity RegularityOut { get; private set; }
        public CrossPointFunction Function { get; private set; }

    }
}
