/*
 * Base generic storage that holds the generic function it was built for.
 */
namespace PRIRORA.GenericFunctionLib;

public abstract class StorageGenericStorage(GenericFunction genericFunction) : GenericStorage
{
	private readonly GenericFunction genericFunction = genericFunction;
	public GenericFunction GenericFunction => genericFunction;
}
