/*
 * Generic ParameterFactoryLookup for a struct TEnum; reading its ParameterFactories dictionary
 * from TEnum to Type throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Behaviours;

namespace IODevice
{
	internal abstract class ViewContextPaneEditor<TEnum> : ParameterFactoryLookup<TEnum> where TEnum : struct
	{
		protected internal override Dictionary<TEnum, Type> ParameterFactories
		{
			get { throw new NotSupportedException(); }
		}
	}
}
