/*
 * Abstract ParameterFactoryLookup whose two overrides, the SplitFunction property and
 * ConnectDevice for a key, both throw NotSupportedException.
 */
using System;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Behaviours;

namespace IODevice
{
	internal abstract class RegistrySettingsPaneEditor : ParameterFactoryLookup
	{
		internal override Type SplitFunction
		{
			get { throw new NotSupportedException(); }
		}

		internal override Type ConnectDevice(string key)
		{
			throw new NotSupportedException();
		}
	}
}
