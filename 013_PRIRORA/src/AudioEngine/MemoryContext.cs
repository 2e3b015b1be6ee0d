/*
 * Keys for the sample rate mapping; cancelHeader is 15, so 10 to 14 have no name.
 */
namespace AudioEngine
{
	internal enum MemoryContext
	{
		valuesDisposed,
		currentPath,
		currentWindow,
		parentNames,
		versionSet,
		wrapperToken,
		rootWindow,
		outputToken,
		queryEnabled,
		dataInstance,
		cancelHeader = 15
	}
}
