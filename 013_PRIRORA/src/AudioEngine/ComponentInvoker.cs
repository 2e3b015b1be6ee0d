/*
 * Declares an interface whose only member is a write-only boolean ExitDomain.
 */
namespace AudioEngine
{
	internal interface ComponentInvoker
	{
		bool ExitDomain
		{
			set;
		}
	}
}
