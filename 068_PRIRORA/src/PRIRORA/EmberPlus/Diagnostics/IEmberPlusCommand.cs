using PRIRORA.CmdInterp;

namespace PRIRORA.EmberPlus.Diagnostics {
	/// <summary>
	/// Each console command implements this to register itself on a command level.
	/// </summary>
	public interface IEmberPlusCommand {

		void AddToLevel(CmdLevel level);

	} //end interface IEmberPlusCommand
} //end namespace PRIRORA.EmberPlus.Diagnostics
