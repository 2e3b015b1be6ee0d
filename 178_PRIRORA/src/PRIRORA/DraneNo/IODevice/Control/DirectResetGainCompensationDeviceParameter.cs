namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A gain compensation device parameter, where the gain parameter and calibration parameter are exposed by the same
	///   class.
	/// </summary>
	public sealed class DirectResetGainCompensationDeviceParameter : ResetGainCompensationDeviceParameter
	{
		#region Fields

		private readonly float m_defaultOffset;
		private readonly DecibelValueDeviceParameter m_compensatedGainParameter;
		private readonly DecibelValueDeviceParameter m_compensationPointParameter;

		#endregion

		#region Constructors

		/// <summary>
		///   Initialises a new instance of the <see cref="DirectResetGainCompensationDeviceParameter" /> class.
		/// </summary>
		/// <param name="context">Information on how to construct the parameter.</param>
		/// <param name="gainParameter">The gain parameter.</param>
		/// <param name="pointParameter">The calibration point parameter.</param>
		/// <param name="nullOffset">The target null offset.</param>
		public DirectResetGainCompensationDeviceParameter(
			PRIRORA.IODevice.Control.ParameterContext context,
			DecibelValueDeviceParameter gainParameter,
			DecibelValueDeviceParameter pointParameter,
			float nullOffset)
			: base(context)
		{
			// The asserts document the rule that both parameters are non-null; Fire still checks
			// for null and logs before doing anything.
			PRIRORA.UtilsLib.PriroraAssert.Assert(gainParameter != null, "gainParameter != null");
			PRIRORA.UtilsLib.PriroraAssert.Assert(pointParameter != null, "pointParameter != null");
			// The context is dereferenced here, so a null context fails at this point even if the
			// base assert does not stop it.
			Name = context.Name;
			m_compensatedGainParameter = gainParameter;
			m_compensationPointParameter = pointParameter;
			// The offset is fixed for the lifetime of the instance; Fire subtracts it from the
			// gain to get the new point.
			m_defaultOffset = nullOffset;
		}

		#endregion

		#region Properties

		/// <summary>
		///   Gets the default offset.
		/// </summary>
		/// <value>
		///   The default offset.
		/// </value>
		protected override float DefaultOffset
		{
			get
			{
				return m_defaultOffset;
			}
		}

		/// <summary>
		///   Gets the compensated gain parameter.
		/// </summary>
		/// <value>
		///   The compensated gain parameter.
		/// </value>
		protected override DecibelValueDeviceParameter CompensatedGainParameter
		{
			get
			{
				return m_compensatedGainParameter;
			}
		}

		/// <summary>
		///   Gets the compensation point parameter.
		/// </summary>
		/// <value>
		///   The compensation point parameter.
		/// </value>
		protected override DecibelValueDeviceParameter CompensationPointParameter
		{
			get
			{
				return m_compensationPointParameter;
			}
		}

		#endregion
	}
}
