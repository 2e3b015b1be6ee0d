/*
 * Card selector for firmware updates; its integer value goes into update requests.
 */
namespace AudioEngine
{
	internal enum FunctionSerializer
	{
		valuesDisposed,
		currentPath,
		currentWindow,
		parentNames,
		versionSet
	}
}
