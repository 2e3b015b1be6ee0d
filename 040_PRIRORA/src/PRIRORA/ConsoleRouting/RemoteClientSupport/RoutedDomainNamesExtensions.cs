using System.Collections.Generic;
using System.Globalization;

using PRIRORA.NetworkTypes;

using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
	public static class RoutedDomainNamesExtensions
	{
		#region Static

		/// <summary>
		/// Return the routeName if <c>legs.NumLegs == 1</c>, otherwise prepend the routeName with the *labeled*
		/// format component number
		/// </summary>
		/// <param name="legs">Collection of RouteLegs</param>
		/// <param name="formatComponentNumber">Number of the component that should be prepended to routeName</param>
		/// <param name="routeName">Routed name to be labelled</param>
		/// <returns>Labelled Route Name</returns>
		public static string GetFormatLabelledRouteNameString(this IHasLegs legs, int formatComponentNumber, string routeName)
		{
			// A single-leg route (or none) needs no label.
			if (legs.NumLegs() <= 1)
			{
				return routeName;
			}

			ILabelsFormat labelsFormat = legs.FormatLabeller;
			string[] componentLabels = labelsFormat != null ? System.Linq.Enumerable.ToArray(labelsFormat.ComponentLabels) : null;
			// Labels are 1-based: component 2 takes ComponentLabels[1]; without enough labels the
			// number itself is used, giving "2: name". A component number of 0 or less would index
			// out of range when labels exist.
			string label = componentLabels != null && componentLabels.Length >= formatComponentNumber
				? componentLabels[formatComponentNumber - 1]
				: formatComponentNumber.ToString(CultureInfo.InvariantCulture);

			return string.Format("{0}: {1}", label, routeName);
		}

		public static void ClearNames(this IEnumerable<DomainNamesAssignerFunction> functions)
		{
			foreach (DomainNamesAssignerFunction function in functions)
			{
				// Sending an empty list blanks each function's display.
				function.SendToDisplays(new StringListValueEventArgs());
			}
		}

		public static void ClearNames(this IEnumerable<IoPhysicalDeviceNameAssignerFunction> functions)
		{
			foreach (IoPhysicalDeviceNameAssignerFunction function in functions)
			{
				function.SendToDisplays(new DomainNamesValueEventArgs());
			}
		}

		#endregion
	}
}
