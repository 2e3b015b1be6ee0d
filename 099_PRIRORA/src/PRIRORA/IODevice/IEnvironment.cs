namespace PRIRORA.IODevice
{
	using UtilsLib;

	/// <summary>
	/// This interface specifies an environment in which a device driver lives. This host could be an R-LVL host, or it could
	/// be simulated by an R-LVL unit talking to an RHC unit in REST mode etc.
	/// </summary>
	public interface IEnvironment
	{
		/// <summary>
		/// This is the service container for drivers in this environment.
		/// </summary>
		Container Services { get; }
	}
}
