using System;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A <see cref="MacroDeviceParameter" /> which, when fired, will reset the host's <see cref="INamed.LabelParameter" />
	/// </summary>
	public sealed class ResetLabelMacroDeviceParameter : MacroDeviceParameter
	{
		#region Constructors

		/// <summary>
		///   Initialises a new instance of the <see cref="ResetLabelMacroDeviceParameter" /> class.
		/// </summary>
		/// <param name="context">Information on how to construct the parameter.</param>
		public ResetLabelMacroDeviceParameter(ParameterContext context)
			: base(context)
		{
			PriroraAssert.Assert(context != null);
			Name = context.Name;

			var hostDevice = Host as IHostsAccessibleDeviceParameters;
			if (hostDevice != null)
			{
				// If the parameters are already ready, the work runs at once; otherwise it waits
				// for the ready event, so it runs exactly once on either path.
				if (hostDevice.DeviceParametersReady)
				{
					OnDeviceParametersReady();
				}
				else
				{
					hostDevice.DeviceParametersReadyChanged += HostDevice_DeviceParametersReadyChanged;
				}
			}
		}

		private void HostDevice_DeviceParametersReadyChanged(object sender, EventArgs e)
		{
			var sendingDevice = sender as IHostsAccessibleDeviceParameters;
			if (sendingDevice != null)
			{
				// Unsubscribes on the first notification so that OnDeviceParametersReady is not
				// wired up again on later changes.
				sendingDevice.DeviceParametersReadyChanged -= HostDevice_DeviceParametersReadyChanged;
			}

			OnDeviceParametersReady();
		}

		#endregion

		private void OnDeviceParametersReady()
		{
			var hostNamed = Host as INamed;
			if (hostNamed != null && hostNamed.LabelParameter != null)
			{
				// Keeps the read-only state in step with every later label change.
				hostNamed.LabelParameter.ValueUpdated += (e, s) => UpdateReadOnlyFromLabel();
			}

			UpdateReadOnlyFromLabel();
		}

		private void UpdateReadOnlyFromLabel()
		{
			var hostNamed = Host as INamed;
			if (hostNamed != null)
			{
				// The reset is read-only whenever there is no label, or an empty one, to remove.
				UpdateReadOnly(
					this,
					hostNamed.LabelParameter?.FormattedValue == null || hostNamed.LabelParameter.FormattedValue.Length == 0,
					true
				);
			}
		}

		#region Methods

		/// <summary>
		///   Called when the parameter has been fired.
		/// </summary>
		protected override void Fire()
		{
			var hostNamed = Host as INamed;
			if (hostNamed != null)
			{
				hostNamed.RequestRemoveLabel(null);
			}
		}

		#endregion

		#region Types

		/// <summary>
		///   A factory to construct instances of <see cref="ResetLabelMacroDeviceParameter" />.
		/// </summary>
		public sealed class Factory : ParameterFactory
		{
			#region Constructors

			/// <summary>
			///   Initialises a new instance of the <see cref="Factory" /> class.
			/// </summary>
			public Factory()
			{
			}

			#endregion

			#region Properties

			#endregion

			#region Methods

			/// <summary>
			///   Builds a parameter of type <see cref="DeviceParameter" />.
			/// </summary>
			/// <param name="context">Information on how to construct the parameter.</param>
			/// <param name="behaviours">Contains an array of parameter behaviours for the parameter.</param>
			/// <returns>A <see cref="DeviceParameter" />.</returns>
			protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
			{
				return new ResetLabelMacroDeviceParameter(context);
			}

			#endregion
		}

		#endregion
	}
}
