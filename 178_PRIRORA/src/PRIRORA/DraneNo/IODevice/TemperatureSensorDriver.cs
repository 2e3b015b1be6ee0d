/*
 * Models a temperature sensor as a single control source I/O with two integer parameters: the
 * current temperature and an overheat threshold. BuildParameters creates both as read-only and
 * attaches them to the driver. Only the current value gets a ConMon parameter, so only it is tied
 * to device state; the threshold is set locally at 72. The parameter properties and IsOverHeating
 * expect BuildParameters to have run first. Builder creates one driver per slot number, and the
 * nested lookup maps both parameter ids to IntParameterFactory.
 */
using System.Linq;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor;

namespace PRIRORA.DraneNo.IODevice
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using WelveZo;
	using PRIRORA.IODevice.Control;
	using PRIRORA.IODevice.Parameter;
	using PRIRORA.Severity;
	using PRIRORA.DraneNo.IODevice.Construction;
	using PRIRORA.UtilsLib;
	using IONet;
	using IONet.Domains;
	using NetworkTypes.RoutingAssignerArgs;

	public class TemperatureSensorDriver : DanteDeviceIO
	{
		#region Construction

		public TemperatureSensorDriver(Slot slot, int number)
			:
			base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, Signals.Control, 1))
		{
		}

		#endregion

		#region Tracing

		static readonly SeverityTraceSource trace = new SeverityTraceSource("TemperatureSensorDriver");

		/// <summary>
		/// The tracing object to which this object writes diagnostics messages.
		/// </summary>
		public override SeverityTraceSource Trace
		{
			get { return trace; }
		}

		#endregion Tracing

		/// <summary>
		/// Returns the field without the assert used by the private ValueInCelsiusParameter below,
		/// so it is null until BuildParameters has run.
		/// </summary>
		public IntDeviceParameter ValueInCelciusParameter
		{
			get { return valueInCelsiusParameter; }
		}

		/// <summary>
		/// Gets the PRIRORA ConMon device parameters builder.
		/// </summary>
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return priroraConMonDeviceParameters;
		}

		protected override string ParameterNamePrefix
		{
			get { return "Tempest.Temp."; }
		}

		internal sealed class TemperatureSensorParameterFactoryLookup : ParameterFactoryLookup<TemperatureSensorParameterId>
		{
			public TemperatureSensorParameterFactoryLookup()
			{
			}

			/// <summary>
			/// Both parameter ids map to the same IntParameterFactory type.
			/// </summary>
			private static readonly Dictionary<TemperatureSensorParameterId, Type> parameterFactories = new Dictionary<TemperatureSensorParameterId, Type>
					{
						{ TemperatureSensorParameterId.ValueInCelsius, typeof(IntParameterFactory) },
						{ TemperatureSensorParameterId.OverheatThresholdInCelsius, typeof(IntParameterFactory) }
					};

			protected override Dictionary<TemperatureSensorParameterId, Type> ParameterFactories
			{
				get { return parameterFactories; }
			}
		}

		public sealed class Builder : SourceDeviceIOBuilder<TemperatureSensorDriver>
		{
			#region Construction

			public Builder()
			{
			}

			#endregion

			#region SourceDeviceIOBuilder<TemperatureSensorDriver> Overrides

			protected override TemperatureSensorDriver BuildOne(Slot slot, int number)
			{
				return new TemperatureSensorDriver(slot, number);
			}

			#endregion
		}

		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
		{
			// The shared history starts with no versioned actions.
			var versionedActionHistory = new VersionedActionHistory(Enumerable.Empty<ISpecifiesVersionedAction>());
			var parameters = new List<DeviceParameter>();
			var conMonParameterQueue = new List<PriroraConMonDeviceParameter>();

			valueInCelsiusParameter = new IntDeviceParameter(this.BuildDeviceParameterContext("ValueInCelsius"), null);
			parameters.Add(valueInCelsiusParameter);
			// Read-only before ownership, so the value cannot be edited locally and changes only
			// through received ConMon state.
			valueInCelsiusParameter.UpdateReadOnly(this, true);
			// Only the temperature value is added to the ConMon queue; the threshold below gets no
			// ConMon parameter.
			conMonParameterQueue.Add(this.BuildPriroraConMonParameter(ParameterId.Temperature, valueInCelsiusParameter, versionedActionHistory));

			overheatThresholdInCelsiusParameter = new IntDeviceParameter(this.BuildDeviceParameterContext("OverHeatThresholdInCelsius"),
				new[] { 72 },
				72);
			parameters.Add(overheatThresholdInCelsiusParameter);
			overheatThresholdInCelsiusParameter.UpdateReadOnly(this, true);

			parameters.ConfigureStatePropagationPolicy();

			this.AttachParameters(parameters.ToArray());

			// The provider receives just the one ConMon parameter built above and is what
			// GetPriroraConMonDeviceParametersBuilder returns.
			this.priroraConMonDeviceParameters = new PriroraConMonDeviceParametersProvider(conMonParameterQueue);
		}

		IntDeviceParameter ValueInCelsiusParameter
		{
			get
			{
				var result = valueInCelsiusParameter;
				PriroraAssert.Assert(result != null);
				return result;
			}
		}

		IntDeviceParameter OverHeatThresholdInCelsiusParameter
		{
			get
			{
				var result = overheatThresholdInCelsiusParameter;
				PriroraAssert.Assert(result != null);
				return result;
			}
		}

		/// <summary>
		/// Uses &gt;=, so with the threshold at 72 a reading of 72 already counts as overheating
		/// and 71 does not; it asserts if read before BuildParameters.
		/// </summary>
		public bool IsOverHeating
		{
			get { return ValueInCelsiusParameter.FormattedValue >= OverHeatThresholdInCelsiusParameter.FormattedValue; }
		}

		/// <summary>
		/// Set by BuildParameters; null before that call.
		/// </summary>
		private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParameters;
		private IntDeviceParameter valueInCelsiusParameter;
		private IntDeviceParameter overheatThresholdInCelsiusParameter;
	}
}
