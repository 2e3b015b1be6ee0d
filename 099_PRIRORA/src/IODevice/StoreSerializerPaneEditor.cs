/*
 * Abstract ParameterFactory whose Build throws NotSupportedException for any context, so no
 * DeviceParameter is produced.
 */
using System;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace IODevice
{
	internal abstract class StoreSerializerPaneEditor : ParameterFactory
	{
		protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
		{
			throw new NotSupportedException();
		}
	}
}
