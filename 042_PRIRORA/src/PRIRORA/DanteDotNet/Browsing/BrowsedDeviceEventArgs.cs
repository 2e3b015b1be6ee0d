/*
 * Carries a browsed Device as event data; the constructor stores it and the property returns it.
 */
using System;

using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Browsing
{
	public class BrowsedDeviceEventArgs : EventArgs
	{
		private readonly Device device;

		public BrowsedDeviceEventArgs(Device device)
		{
			this.device = device;
		}

		public Device Device
		{
			get { return device; }
		}
	}
}
