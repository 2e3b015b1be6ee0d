using System;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A <see cref="MacroDeviceParameter" /> which, when fired, will reset all resettable parameters on the host, and the
	///   hosts contained in any of the host's <see cref="IHostsDanteDeviceIO.DanteDeviceIO" /> collection.
	/// </summary>
	public sealed class ResetDeviceMacroDeviceParameter : MacroDeviceParameter
	{
		#region Constructors

		/// <summary>
		///   Initialises a new instance of the <see cref="ResetDeviceMacroDeviceParameter" /> class.
		/// </summary>
		/// <param name="context">Information on how to construct the parameter.</param>
		public ResetDeviceMacroDeviceParameter(ParameterContext context) : base(context)
		{
			PriroraAssert.Assert(context != null);
			Name = context.Name;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns null unless the parameter is slaved to a PriroraConMonDeviceParameter that has
		/// an Id.
		/// </summary>
		private ParameterId? GetParameterId(DeviceParameter parameter)
		{
			var supportsConMonValueManager = parameter as ISupportsConMonValueManager;
			if (supportsConMonValueManager != null)
			{
				var slaveToPriroraConMonDeviceParameter =
					supportsConMonValueManager.ConMonValueManager as PriroraConMonDeviceParameter;
				if (slaveToPriroraConMonDeviceParameter != null && slaveToPriroraConMonDeviceParameter.Id != null)
				{
					return slaveToPriroraConMonDeviceParameter.Id.ParameterId;
				}
			}

			return null;
		}

		private bool IsResettable(DeviceParameter parameter)
		{
			ParameterId? parameterId = GetParameterId(parameter);
			// Parameters without an id are never reset.
			return parameterId.HasValue && parameterId.Value.IsResettable();
		}

		private bool IsSilenceAll(DeviceParameter arg)
		{
			ParameterId? parameterId = GetParameterId(arg);
			return parameterId.HasValue && parameterId.Value == ParameterId.Owner;
		}

		private void ResetParameters(IHostsAccessibleDeviceParameters host,
			Func<DeviceParameter, bool> predicate)
		{
			host.PerformActionOnDeviceParameters(parameter => parameter.RequestResetValue(), predicate);
		}

		/// <summary>
		///   Called when the parameter has been fired.
		/// </summary>
		protected override void Fire()
		{
			var hostSettings = Host as IHostsAccessibleDeviceParameters;
			if (hostSettings != null)
			{
				// On the host itself Owner is left untouched even when it is resettable.
				ResetParameters(
					hostSettings,
					IsResettableAndNotSilenceAll
				);
			}

			var hostIO = Host as IHostsDanteDeviceIO;
			if (hostIO != null)
			{
				// Child IO hosts reset every resettable parameter, Owner included, and
				// entries that do not expose parameters are skipped.
				foreach (var hostsAccessibleDeviceParameters in hostIO.DanteDeviceIO.OfType<IHostsAccessibleDeviceParameters>())
				{
					ResetParameters(
						hostsAccessibleDeviceParameters,
						IsResettable
					);
				}
			}
		}

		private bool IsResettableAndNotSilenceAll(DeviceParameter arg)
		{
			return IsResettable(arg) && !IsSilenceAll(arg);
		}

		#endregion

		#region Types

		/// <summary>
		///   A factory to construct instances of <see cref="ResetDeviceMacroDeviceParameter" />.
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
				return new ResetDeviceMacroDeviceParameter(context);
			}

			#endregion
		}

		#endregion
	}
}
