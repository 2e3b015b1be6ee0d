/*
 * An extension method that copies a FunctionGroupId's regularity, regular and index into a new
 * FunctionGroupSpecifier, leaving the name out.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public static class FunctionGroupSpecifierHelpers
    {
        public static FunctionGroupSpecifier GetFunctionGroupSpecifier(this FunctionGroupId functionGroupId)
        {
            return new FunctionGroupSpecifier(functionGroupId.Regularity, functionGroupId.Regular, functionGroupId.Index);
        }
    }
}
