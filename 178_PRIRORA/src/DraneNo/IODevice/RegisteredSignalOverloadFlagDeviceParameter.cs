/*
 * Adapts a signal-overload flag parameter so a SignalOverloadListenerRegistry can call it. It
 * registers itself when the base reports its slot number valid, and deregisters when the slot
 * number becomes invalid or on dispose. An overload sets the flag's formatted value to true.
 * Clearing a latched overload is handed to an optional callback assigned from outside.
 */
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;
using System;

namespace DraneNo.IODevice
{
	sealed class RegisteredSignalOverloadFlagDeviceParameter : SignalOverloadFlagDeviceParameter, IHandlesSignalOverload
	{
		SignalOverloadListenerRegistry? signalOverloadListenerRegistry;
		/// <summary>
		/// Decides whether a latched overload may be reset; ResetLatchedOverload treats a null
		/// callback or a false result as not reset.
		/// </summary>
		Func<IHandlesSignalOverload, bool>? resetLatchedOverloadCallback;

		public RegisteredSignalOverloadFlagDeviceParameter(PRIRORA.IODevice.Control.ParameterContext context,
			SignalOverloadListenerRegistry signalOverloadListenerRegistry): base(context)
		{
			this.Name = context.Name;
			this.signalOverloadListenerRegistry = signalOverloadListenerRegistry;
		}
		int IHandlesSignalOverload.MeterSlotNumber => CachedMeterSlotNumber;

		void IHandlesSignalOverload.HandleOverload()
		{
			base.ApplyFormattedValue(true);
		}

		public Func<IHandlesSignalOverload, bool>? ResetLatchedOverloadCallback
		{
			get => resetLatchedOverloadCallback;
			set => resetLatchedOverloadCallback = value;
		}

		protected override void OnSlotNumberInvalidated()
		{
			signalOverloadListenerRegistry?.DeregisterHandler(this);
		}

		protected override void OnSlotNumberValidated()
		{
			signalOverloadListenerRegistry?.RegisterHandler(this);
		}

		protected override bool ResetLatchedOverload()
		{
			// Comparing the nullable result with true turns an unset callback into false rather
			// than null.
			return resetLatchedOverloadCallback?.Invoke(this) == true;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if(disposing)
				{
					resetLatchedOverloadCallback = null;
					// Deregisters only while the slot number is valid, the same state in which
					// OnSlotNumberValidated registers it.
					if(signalOverloadListenerRegistry is { } registry && SlotNumberValid)
					{
						registry.DeregisterHandler(this);
					}
					signalOverloadListenerRegistry = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
