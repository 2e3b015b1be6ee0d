/*
 * Turns one integer-valued destination selector function into a set of switch functions, one per
 * DSP destination. Each switch function's legends show its choice number and the name of the
 * source currently routed to that destination. Each SwitchFunctionBuilder subscribes to its
 * destination's RoutedSourceNameLabeller. When the routed source name changes, the legends are
 * rebuilt and replaced on the switch function.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DspIO;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
	public static class MultiDspRoutePointSwitching
	{
		#region Static

		/// <summary>
		/// Choices are numbered in the dictionary's enumeration order, starting at startIndex. With
		/// startIndex 1 and three destinations, the keys are 1, 2 and 3, and the functions are
		/// named after the selector's id with ".1", ".2" and ".3" appended.
		/// </summary>
		public static Dictionary<int, AssignerFunction> AdaptDestSelectorFunction(IntRealGenericFunction destSelectorFunction, Dictionary<IDspDest, RoutedSourceNameLabeller> dspDests, int startIndex = 1)
		{
			int tempChoiceHead = startIndex;
			FunctionId functionId = destSelectorFunction.GenericAssignerFunction.Id;
			return dspDests.Select((_, n) => new { dspDest = _.Key, n = n + tempChoiceHead, nameLabeller = _.Value }).ToDictionary(_ => _.n, _ => new SwitchFunctionBuilder(functionId, _.n, _.dspDest, _.nameLabeller).SwitchFunction);
		}

		#endregion

		#region Private Class: SwitchFunctionBuilder

		private class SwitchFunctionBuilder
		{
			private readonly int index;
			private readonly AssignerFunction switchFunction;
			private readonly string indexLabel;
			private readonly RoutedSourceNameLabeller nameLabeller;

			public SwitchFunctionBuilder(FunctionId functionId, int index, IDspDest dspDest, RoutedSourceNameLabeller routedSourceNameLabeller)
			{
				this.index = index;
				// The short legend is the index padded to four characters, e.g. "7   ".
				indexLabel = this.index.ToString(CultureInfo.InvariantCulture).PadRight(4);
				nameLabeller = routedSourceNameLabeller;
				nameLabeller.RoutedSourceNameChanged += OnRoutedSourceNameChanged;
				switchFunction = new RealToSwitch(functionId, functionId.Name + "." + index, BuildLegends(), index).SwitchFunction;
			}

			public AssignerFunction SwitchFunction
			{
				get { return switchFunction; }
			}
			
			private string[] BuildLegends()
			{
				// The second legend reads like "2: name", where the name is the empty string until
				// the labeller has seen routes.
				return new[] { indexLabel, string.Format("{0}: {1}", index, nameLabeller.GetRoutedSourceName()) };
			}

			private void OnRoutedSourceNameChanged(object sender, EventArgs e)
			{
				lock (switchFunction)
				{
					switchFunction.ReplaceLegends(BuildLegends(), true);
				}
			}
		}


		#endregion
	}
}
