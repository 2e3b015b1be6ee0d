/*
 * Event control that, for Automatic regularity, takes its regular number from a shared counter
 * incremented atomically on each construction (1, 2, 3…) and replaces a null or empty name with
 * "Automatic"; other regularities keep the given values.
 */
using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class AutoEventAssignerControl : EventAssignerControl
	{
		public AutoEventAssignerControl(string name = Naming, AssignerRegularity regularity = AssignerRegularity.Automatic, int regular = 0, int index = 0)
			: base(regularity == AssignerRegularity.Automatic && string.IsNullOrEmpty(name) ? Naming : name,
				   regularity, (regularity == AssignerRegularity.Automatic) ? Interlocked.Increment(ref nextNumber) : regular, index)
		{
		}

		private static int nextNumber;
		private const string Naming = "Automatic";
	}
}
