namespace PRIRORA.IODevice.Parameter
{
	using IONet.Parameters;
	using Severity;

	/// <summary>
	/// Describes a component that hosts <see cref="DeviceParameter"/> instances.
	/// </summary>
	public interface IHostsDeviceParameters
	{
		/// <summary>
		/// The trace source with which to debug <see cref="DeviceParameter">device parameters</see> instances.
		/// </summary>
		SeverityTraceSource Trace { get; }

		/// <summary>
		/// Whether or not the host can be written to.
		/// </summary>
		bool CanBeWrittenTo { get; }

        /// <summary>
        /// Indicates the family to which this host belongs. 
        /// </summary>
        Families Family { get; }

        /// <summary>
        /// Optional prefix to a parameter name.
        /// </summary>
        string ParameterNamePrefix { get; }

        /// <summary>
        /// Optional suffix to a parameter name.
        /// </summary>
        string ParameterNameSuffix { get; }
	}
}
