using System;
using System.Collections.Generic;

namespace MeterDataManager
{
	/// <summary>
	/// Carries the combined endpoint set. The set is stored by reference.
	/// </summary>
	internal sealed class MeterDataEndpointsChangedEventArgs : EventArgs
	{
		private readonly HashSet<string> meterDataEndpoints;

		public MeterDataEndpointsChangedEventArgs(HashSet<string> meterDataEndpoints)
		{
			this.meterDataEndpoints = meterDataEndpoints;
		}

		public HashSet<string> MeterDataEndpoints => meterDataEndpoints;
	}
}
