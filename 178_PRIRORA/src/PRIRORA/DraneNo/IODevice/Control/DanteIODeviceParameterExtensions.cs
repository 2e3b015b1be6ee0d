using System.Collections.Generic;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   Extension methods for <see cref="DeviceParameter" />.
	/// </summary>
	public static class DanteIoDeviceParameterExtensions
	{
		/// <summary>
		/// Configures the state propagation policy.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		public static void ConfigureStatePropagationPolicy(this IEnumerable<DeviceParameter> parameters)
		{
			foreach (var deviceParameter in parameters)
			{
				// Every parameter in the sequence is changed in place to PropagateAlways.
				deviceParameter.PropagationPolicy = PropagationPolicy.PropagateAlways;
			}
		}
	}
}
