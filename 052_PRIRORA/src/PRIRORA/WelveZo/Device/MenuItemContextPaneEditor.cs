/*
 * Leaves IsBuffering abstract, while the three explicit IBuffersTxComponentStates members throw
 * NotSupportedException. Starting or stopping buffering, or setting device auto-validation,
 * through that interface therefore fails.
 */
using System;
using DanteFacade;
using PRIRORA.WelveZo.Implementation.Operations;

namespace PRIRORA.WelveZo.Device
{
	internal abstract class MenuItemContextPaneEditor : IBuffersTxComponentStates
	{
		public abstract bool IsBuffering { get; }

		#region IBuffersTxComponentStates Members

		bool IBuffersTxComponentStates.StartBuffering(object owner)
		{
			throw new NotSupportedException();
		}

		bool IBuffersTxComponentStates.StopBuffering(object owner)
		{
			throw new NotSupportedException();
		}

		void IBuffersTxComponentStates.SetAutoValidateDevice(bool autoValidate)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
