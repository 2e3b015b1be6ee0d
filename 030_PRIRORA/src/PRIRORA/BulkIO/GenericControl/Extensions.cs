namespace PRIRORA.BulkIO.GenericControl
{
	using System;
	using NetworkTypes;

	/// <summary>
	/// Extension methods for bulkIO control library
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Gets the one-based assigner function arguments of a port
		/// </summary>
		public static void GetAssignerFunctionArguments(this MadiPortDriver portDriver, out AssignerRegularity regularity, out int regular, out int index)
		{
			regularity = portDriver.Regularity;
			// Host index and index on host are zero-based; adding one gives the one-based
			// arguments, so host 0, port 2 gives regular 1, index 3.
			regular = portDriver.Host.Index + 1;
			index = portDriver.IndexOnHost + 1;
		}
	}
}
