using System;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.DspIO
{
	/// <summary>Helpers for wrapping routable items as legs.</summary>
	internal static class RoutableLegExtensions
	{
		/// <summary>
		/// Leg number that ToLeg uses; ToLeg writes the literal 0, so keep the two in step.
		/// </summary>
		public const Int32 DefaultLeg = 0;

		/// <summary>Wraps the routable item as its first leg.</summary>
		public static RoutableLeg<T> ToLeg<T>(this T routable) where T : class, IRoutable
		{
			// Single-leg items are routed as leg 0; multi-leg routes must build RoutableLeg
			// directly.
			return new RoutableLeg<T>(routable, 0);
		}
	}
}
