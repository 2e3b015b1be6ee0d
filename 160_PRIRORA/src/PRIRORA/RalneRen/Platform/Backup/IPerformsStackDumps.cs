namespace PRIRORA.RalneRen.Platform.Backup
{
	/// <summary>
	/// An interface that allows a component to perform a stack dump when required.
	/// </summary>
	public interface IPerformsStackDumps
	{
		/// <summary>
		/// Returns true if the calling function should initiate a stack dump.
		/// </summary>
		bool StackDumpIsRequired();
		/// <summary>
		/// Causes a stack dump to be written to the log file
		/// </summary>
		void PerformStackDump();
	}
}
