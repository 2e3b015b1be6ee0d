using System.Diagnostics;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A device parameter which, when fired, will reset a parameter to its current value less a calibrated offset.
	/// </summary>
	public abstract class ResetGainCompensationDeviceParameter : MacroDeviceParameter
	{
		#region Constructors

		/// <summary>
		///   Initialises a new instance of the <see cref="ResetGainCompensationDeviceParameter" /> class.
		/// </summary>
		/// <param name="context">Information on how to construct the parameter.</param>
		protected ResetGainCompensationDeviceParameter(PRIRORA.IODevice.Control.ParameterContext context)
			: base(context)
		{
			PriroraAssert.Assert(context != null, "context != null");
		}

		#endregion

		#region Properties

		/// <summary>
		///   Gets the parameter which exposes the gain value to be compensated for during calibration.
		/// </summary>
		/// <value>
		///   The compensated gain parameter.
		/// </value>
		protected abstract DecibelValueDeviceParameter CompensatedGainParameter { get; }

		/// <summary>
		///   Gets the compensation point parameter.
		/// </summary>
		/// <value>
		///   The compensation point parameter.
		/// </value>
		protected abstract DecibelValueDeviceParameter CompensationPointParameter { get; }

		/// <summary>
		///   Gets the default offset.
		/// </summary>
		/// <value>
		///   The default offset.
		/// </value>
		protected abstract float DefaultOffset { get; }

		protected static readonly TraceSource s_traceSource =
			new Severity.SeverityTraceSource(
				"DraneNo.IODevice.Control.ResetGainCompensationDeviceParameter",
				SourceLevels.Information
			);

		#endregion

		#region Methods

		/// <summary>
		///   Called when the parameter has been fired.
		/// </summary>
		protected sealed override void Fire()
		{
			// Each property is read once into a local so the null check and the later use see the
			// same instance.
			DecibelValueDeviceParameter compensatedGainParameter = CompensatedGainParameter;
			if (compensatedGainParameter == null)
			{
				s_traceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Compensated gain parameter is unavailable for {0}.",
					this
				);
				return;
			}

			DecibelValueDeviceParameter compensationPointParameter = CompensationPointParameter;
			if (compensationPointParameter == null)
			{
				s_traceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Compensation point parameter is unavailable for {0}.",
					this
				);
				return;
			}

			// Worked example: a gain of 12 dB with an offset of 3 dB gives a point of 9 dB, which
			// is then clamped into the point parameter's range when that range exists.
			float newCompensationPoint = compensatedGainParameter.FormattedValue - DefaultOffset;
			DecibelRange compensationPointRange = compensationPointParameter.Range;
			// With no range the value is sent unclamped.
			float newRecalibratedValue = compensationPointRange != null
				? newCompensationPoint.RangeLimit(
					(float)compensationPointRange.LowerLimitDecibels,
					(float)compensationPointRange.UpperLimitDecibels
				)
				: newCompensationPoint;
			s_traceSource.TraceEvent(
				TraceEventType.Information,
				0,
				"Recalibrating gain compensation for {0} to {1}.",
				compensationPointParameter,
				newRecalibratedValue
			);
			// Only the compensation point is written; the gain parameter is read and never
			// changed.
			compensationPointParameter.RequestSet(newRecalibratedValue);
		}

		#endregion
	}
}
