/*
 * Typed base for generic functions whose value is an IntHashSetValueEventArgs, exposing that value
 * already cast.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib;

public abstract class IntHashSetGenericFunction: GenericFunction
{
	protected IntHashSetGenericFunction(IntHashSetValueEventArgs initValue) : base(initValue, false)
	{
	}

	public IntHashSetValueEventArgs CurrentIntHashSetValue => (IntHashSetValueEventArgs) CurrentValue;
}
