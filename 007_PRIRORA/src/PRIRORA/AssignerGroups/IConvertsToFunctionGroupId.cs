/*
 * Contract for turning a function group name into a FunctionGroupId.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
	public interface IConvertsToFunctionGroupId
	{
		FunctionGroupId ToFunctionGroupId(string functionGroupName);
	}
}
