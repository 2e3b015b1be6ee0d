/*
 * Builds a lookup from each SubHostId member name to its value cast to ushort, and wraps it in a
 * provider named "IoDevice".
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet.Domains;

namespace PRIRORA.DraneNo.IODevice
{
	public static class IoDeviceSubHostIdProvider
	{
		public static SubHostIdProvider Build()
		{
			var subHostIdrLookup = new Dictionary<string, ushort>();

			foreach (SubHostId subHostId in Enum.GetValues(typeof (SubHostId)))
			{
				string subHostIdName = Enum.GetName(typeof(SubHostId), subHostId);
				if (!string.IsNullOrEmpty(subHostIdName))
					subHostIdrLookup.Add(subHostIdName, (ushort)subHostId);
			}

			return new SubHostIdProvider("IoDevice", subHostIdrLookup);
		}
	}
}
