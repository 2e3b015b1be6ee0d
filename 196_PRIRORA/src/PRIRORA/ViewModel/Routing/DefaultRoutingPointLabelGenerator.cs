/*
 * Turns routing points into display labels: a fixed static table gives names for selected points,
 * and any point not in the table falls back to its enum name.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Routing
{
	public class DefaultRoutingPointLabelGenerator : Singleton<DefaultRoutingPointLabelGenerator>, IProvidesRoutingPointLabel
	{
		/// <summary>
		/// Labels need not be unique, since several points share "Input". The table is static and
		/// shared by every caller of the singleton.
		/// </summary>
		private static readonly Dictionary<RoutingPoint, string> labels =
			new Dictionary<RoutingPoint, string>
			{
				{RoutingPoint.Analog1, "Input"},
				{RoutingPoint.Analog2, "Input"},
				{RoutingPoint.CascadeALoop2, "Input"},
				{RoutingPoint.CascadeALoop3, "Input"},
				{RoutingPoint.CascadeALoop4, "Input"},
				{RoutingPoint.CascadeALoop5, "Input"},
				{RoutingPoint.DefaultInput, "Default Input"},
				{RoutingPoint.FxInsertA, "Insert A"},
				{RoutingPoint.FxInsertB, "Insert B"},
				{RoutingPoint.GateCompKey, "Comp Key"},
				{RoutingPoint.GateKey, "Gate Key"},
				{RoutingPoint.MainOut, "Output"},
				{RoutingPoint.ReturnFromEq, "Cue Input"},
				{RoutingPoint.SideChainIn1, "S/C 1"},
				{RoutingPoint.SideChainIn2, "S/C 2"},
				{RoutingPoint.KeyIn, "Key Input"},
				{RoutingPoint.MainRecord, "Record"},
				{RoutingPoint.TalkbackScSend, "TB"},
				{RoutingPoint.MonitorOut, "Monitor Out"}
			};

		/// <summary>
		/// Creates the routing point label.
		/// </summary>
		public string CreateLabel(RoutingPoint routingPoint)
		{
			// First check for a custom named destination.
			string custLabel;
			// A table entry always wins, so editing this dictionary changes the shown text without
			// touching callers.
			if (labels.TryGetValue(routingPoint, out custLabel)) {
				return custLabel;
			}
			// Points missing from the table show their enum member name as written, such as
			// MainOut if its entry were removed.
			return routingPoint.ToString();
		}
	}
}
