/*
 * Explicitly implements ILooksUpDevices with members that throw NotSupportedException, so any call
 * made through that interface fails.
 */
using DanteFacade;
using System;

namespace PRIRORA.WelveZo.Device
{
	internal abstract class ConfigEditorPaneEditor : ILooksUpDevices
	{
		PriroraConMonDevice[] ILooksUpDevices.AllDevices
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		PriroraConMonDevice[] ILooksUpDevices.GetDevices(DeviceId deviceId)
		{
			throw new NotSupportedException();
		}
	}
}
