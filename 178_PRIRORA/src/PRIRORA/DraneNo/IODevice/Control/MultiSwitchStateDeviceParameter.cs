using System.Collections.Generic;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;
using System;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// A <see cref="MacroDeviceParameter"/> which controls the switch state of a number of associated
	/// <see cref="BoolDeviceParameter{T}"/> instances.
	/// </summary>
	/// <remarks>
	/// Cannot be set a boolean value.  Can refer to other behaviours which set hardware specific boolean
	/// control parameters.
	/// </remarks>
	[ParameterType(typeof(PulseParameter))]
	public sealed class MultiSwitchStateDeviceParameter : MacroDeviceParameter
	{
		/// <summary>
		/// Every registered switch is set to this one state on fire; by default that is off.
		/// </summary>
		readonly bool targetSwitchState;
		readonly List<BoolDeviceParameter<bool>> targetParameters = new List<BoolDeviceParameter<bool>>();

		/// <summary>
		/// Initialises an instance and specifies the target state for referenced parameters.
		/// </summary>
		/// <param name="context">The context for this instance.</param>
		/// <param name="targetSwitchState">
		/// The desired switch state to be applied when this parameter is fired.
		/// </param>
		public MultiSwitchStateDeviceParameter(ParameterContext context, bool targetSwitchState = false)
			: base(context)
		{
			this.targetSwitchState = targetSwitchState;
			Name = context.Name;
		}

		/// <summary>
		/// Register an associated <see cref="BoolDeviceParameter{T}"/> control parameter to switch when this
		/// parameter is next fired.
		/// </summary>
		/// <param name="parameters">The <see cref="BoolDeviceParameter{T}"/> to register.</param>
		/// <exception cref="ArgumentNullException"><paramref name="parameters"/> is <see langword="null"/>.</exception>
		public void RegisterSwitchParameters(params BoolDeviceParameter<bool>[] parameters)
		{
			lock(targetParameters)
			{
				// A parameter registered twice is requested twice on each fire.
				targetParameters.AddRange(parameters);
			}
		}

		/// <summary>
		/// Stops switching all referenced <see cref="BoolDeviceParameter{T}"/>s.
		/// </summary>
		public void DeregisterAllSwitchParameters()
		{
			lock(targetParameters)
			{
				targetParameters.Clear();
			}
		}

		protected override void Fire()
		{
			// Requests are made while holding the lock, so registration waits until the fire is
			// done.
			lock(targetParameters)
			{
				foreach(var parameter in targetParameters)
				{
					// Each result is ignored; a rejected request does not stop the other switches.
					parameter.RequestSet(targetSwitchState);
				}
			}
		}
	}
}
