using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A boolean device parameter which logically ORs the value of multiple switch parameters.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	public sealed class LogicalOrDeviceParameter : BoolDeviceParameter
	{
		/// <summary>
		/// This list is also used as the lock for registration and reads, which may happen on
		/// different threads.
		/// </summary>
		private readonly List<BoolDeviceParameter<bool>> m_switchParameters = new List<BoolDeviceParameter<bool>>();

		#region Constructors

		/// <summary>
		///   Initialises a new instance of the <see cref="LogicalOrDeviceParameter" /> class.
		/// </summary>
		/// <param name="context">Information on how to construct the parameter.</param>
		public LogicalOrDeviceParameter(ParameterContext context)
			: base(context)
		{
			Name = context.Name;
		}

		#endregion

		#region Properties

		/// <summary>
		///   Gets a value indicating whether the device parameter can manually set the its value in its host.
		/// </summary>
		/// <value>
		///   <c>true</c> if the device parameter can manually set the its value in its host; otherwise, <c>false</c>.
		/// </value>
		public override bool CanSetValueInHost
		{
			get
			{
				// The value is derived from the switches only, so the control system can never set
				// it.
				return false;
			}
		}

		#endregion

		#region Methods

		public void RegisterSwitchParameters(params BoolDeviceParameter<bool>[] parameters)
		{
			lock (m_switchParameters)
			{
				m_switchParameters.AddRange(parameters);
				foreach (var boolDeviceParameter in parameters)
				{
					boolDeviceParameter.ValueUpdated += OnSwitchValueUpdated;
				}
			}

			// Runs outside the lock, because RefreshValue calls back into GetCurrentNativeValue,
			// which takes the same lock.
			RefreshValue();
		}

		/// <summary>
		///   Gets the native value of this instance.
		/// </summary>
		/// <param name="nativeValue">The native value.</param>
		/// <returns><c>true</c> if called succeeded; <c>false</c> if this instance has no value</returns>
		public override bool GetCurrentNativeValue(out bool nativeValue)
		{
			lock (m_switchParameters)
			{
				// An empty list gives false.
				nativeValue = m_switchParameters.Any(e => e.FormattedValue);
			}
			return true;
		}

		/// <summary>
		///   Called when the parameter's value needs to be set in the host.
		/// </summary>
		/// <param name="formattedValue">The parameter's value</param>
		/// <returns><c>true</c> if the value has been set; <c>false</c> if setting a manual value is not allowed.</returns>
		protected override bool SetValueInHost(bool formattedValue)
		{
			return false;
		}

		private void OnSwitchValueUpdated(object sender, ParameterValueEventArgs<bool> e)
		{
			RefreshValue();
		}

		#endregion
	}
}
