using System.Diagnostics.CodeAnalysis;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A structure for transferring a parameter's last value in both native and formatted form.
	/// </summary>
	/// <typeparam name="TValueType">The type of the formatted value.</typeparam>
	// ReSharper disable once CheckNamespace
	[SuppressMessage("ReSharper", "CheckNamespace")]
	public struct ParameterValueForHost<TValueType>
	{
		#region Properties

		/// <summary>
		///   Gets or sets the parameter.
		/// </summary>
		/// <value>
		///   The parameter.
		/// </value>
		internal DeviceParameter Parameter { get; set; }

		/// <summary>
		///   Gets or sets the value manager.
		/// </summary>
		/// <value>
		///   The value manager.
		/// </value>
		internal IConMonValueManager ValueManager { get; set; }

		/// <summary>
		///   Gets or sets the formatted value.
		/// </summary>
		/// <value>
		///   The formatted value.
		/// </value>
		internal TValueType FormattedValue { get; set; }

		#endregion
	}
}
