using PRIRORA.IONet;

namespace PRIRORA.IODevice
{
	/// <summary>
	/// This interface specifies the environment in which a device driver lives. This host could be an R-LVL host, or it could
	/// be simulated by an R-LVL unit talking to an RHC unit in REST mode etc.
	/// </summary>
	public interface ISpecifiesLocalHostEnvironment
	{
        /// <summary>
        /// Gets the host identifier for the local host.
        /// </summary>
		HostID LocalHostId { get; }

        /// <summary>
        /// Gets the sample rate status, which helps the device driver differentiate power-up from REST control.
        /// </summary>
        SampleRateStatus SampleRateStatus { get; }
	}
}
