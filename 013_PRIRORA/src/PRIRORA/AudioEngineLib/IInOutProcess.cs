/*
 * Lets a process's in state be set, but not read.
 */
namespace PRIRORA.AudioEngineLib
{
	public interface IInOutProcess
	{
		bool InState { set; }
	}
}
