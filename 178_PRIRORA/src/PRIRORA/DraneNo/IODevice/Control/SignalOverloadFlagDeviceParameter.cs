using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using EventArgs = System.EventArgs;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A <see cref="DeviceParameter{TNativeValue,TFormattedValue}" /> which represents an overload state.
	/// </summary>
	[ParameterTypeAttribute(typeof(BoolParameter))]
	public abstract class SignalOverloadFlagDeviceParameter : BoolDeviceParameter
	{
		/// <summary>
		/// The sentinel -1 marks "no slot"; a slot parameter reporting -1 is treated as invalid
		/// too.
		/// </summary>
		private const int k_invalidSlotNumber = -1;
		private MeterSlotDeviceParameter m_meterSlotParameter;
		private int m_cachedMeterSlotNumber;

		#region Constructors

		protected SignalOverloadFlagDeviceParameter(ParameterContext context)
			: base(context)
		{
			CachedMeterSlotNumber = k_invalidSlotNumber;
		}

		#endregion

		#region Properties

		/// <summary>
		///   Gets or sets the MeterSlot device Parameter.
		/// </summary>
		/// <value>
		///   The MeterSlot parameter.
		/// </value>
		public MeterSlotDeviceParameter MeterSlotParameter
		{
			get
			{
				return m_meterSlotParameter;
			}
			set
			{
				if (m_meterSlotParameter == value)
				{
					return;
				}

				if (m_meterSlotParameter != null)
				{
					m_meterSlotParameter.ValueUpdated -= OnMeterSlotValueUpdated;
					// The old slot is invalidated before switching, so subclasses see invalidate
					// before validate.
					InvalidateMeterSlotNumber();
				}

				m_meterSlotParameter = value;

				if (m_meterSlotParameter != null)
				{
					m_meterSlotParameter.ValueUpdated += OnMeterSlotValueUpdated;
				}

				UpdateMeterSlotNumber();
			}
		}

		/// <summary>
		///   Gets the cached meter slot number.
		/// </summary>
		/// <value>
		///   The cached meter slot number.
		/// </value>
		protected int CachedMeterSlotNumber
		{
			get
			{
				return m_cachedMeterSlotNumber;
			}
			private set
			{
				m_cachedMeterSlotNumber = value;
			}
		}

		/// <summary>
		///   Gets a value indicating whether the slot number is valid.
		/// </summary>
		/// <value>
		///   <c>true</c> if the slot number is valid; otherwise, <c>false</c>.
		/// </value>
		protected bool SlotNumberValid
		{
			get
			{
				return CachedMeterSlotNumber != k_invalidSlotNumber;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///   Invoked when the cached meter slot number is no longer valid.
		/// </summary>
		protected abstract void OnSlotNumberInvalidated();

		/// <summary>
		///   Invoked when the cached meter slot number becomes valid.
		/// </summary>
		protected abstract void OnSlotNumberValidated();

		private void InvalidateMeterSlotNumber()
		{
			if (CachedMeterSlotNumber == k_invalidSlotNumber)
			{
				return;
			}

			OnSlotNumberInvalidated();
			CachedMeterSlotNumber = k_invalidSlotNumber;
		}

		private void UpdateMeterSlotNumber()
		{
			if (m_meterSlotParameter != null)
			{
				var slotNumber = MeterSlotParameter.FormattedValue;

				// An unchanged slot number does not trigger validation a second time.
				if (CachedMeterSlotNumber == slotNumber)
				{
					return;
				}

				CachedMeterSlotNumber = slotNumber;
				if (CachedMeterSlotNumber != k_invalidSlotNumber)
				{
					OnSlotNumberValidated();
				}
			}
			else
			{
				CachedMeterSlotNumber = k_invalidSlotNumber;
			}
		}

		private void OnMeterSlotValueUpdated(object sender, ParameterValueEventArgs<int> e)
		{
			// Any slot change is handled as invalidate then re-read, so subclasses always see the
			// old slot released first.
			InvalidateMeterSlotNumber();
			UpdateMeterSlotNumber();
		}

		public override bool RequestSet(bool value)
		{
			// Only false is accepted; setting the overload flag to true from outside is refused.
			return !value && base.RequestSet(false);
		}

		public override bool GetCurrentNativeValue(out bool nativeValue)
		{
			nativeValue = FormattedValue;
			return true;
		}

		protected override bool SetValueInHost(bool formattedValue)
		{
			if (formattedValue)
			{
				return false;
			}

			// Any result from the reset is ignored; true is returned once the reset has been
			// requested.
			ResetLatchedOverload();

			return true;
		}

		/// <summary>
		///   Resets the latched overload.
		/// </summary>
		/// <returns></returns>
		protected abstract bool ResetLatchedOverload();

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Goes through the setter so the event is unhooked and the slot is
					// invalidated.
					MeterSlotParameter = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion
	}
}
