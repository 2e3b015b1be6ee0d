/*
 * Turns a RoutingPoint enum value into a short display label for WPF bindings, working one way
 * only. Labels come from a fixed lookup table, and any point missing from it shows its enum member
 * name.
 */
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.ChannelView.Controls.Common.Routing
{
	public class RoutingPointNameConverter : IValueConverter
	{
		/// <summary>
		/// The converter keeps no per-instance state, so this one shared object can serve every
		/// binding.
		/// </summary>
		public static RoutingPointNameConverter Instance = new RoutingPointNameConverter();

		/// <summary>
		/// Several points share a label, e.g. Analog1 and Analog2 both show "Input", so a label
		/// cannot be mapped back to one point.
		/// </summary>
		private static readonly Dictionary<RoutingPoint, string> s_namesByRoutingPoint = new Dictionary<RoutingPoint, string>()
		{
			{ RoutingPoint.Analog1,     "Input"     },
			{ RoutingPoint.Analog2,     "Input"     },

			{ RoutingPoint.CascadeALoop2, "Input"     },
			{ RoutingPoint.CascadeALoop3, "Input"     },
			{ RoutingPoint.CascadeALoop4, "Input"     },
			{ RoutingPoint.CascadeALoop5, "Input"     },

			{ RoutingPoint.DefaultInput, "Default"   },
			{ RoutingPoint.FxInsertA,   "Insert A"  },
			{ RoutingPoint.FxInsertB,   "Insert B"  },
			{ RoutingPoint.GateCompKey, "Comp Key"  },
			{ RoutingPoint.GateKey,     "Gate Key"  },
			{ RoutingPoint.MainOut,     "Output"    },
			{ RoutingPoint.ReturnFromEq, "Cue Input" },

			{ RoutingPoint.SideChainIn1,  "S/C 1" },
			{ RoutingPoint.SideChainIn2,  "S/C 2" },

			{ RoutingPoint.KeyIn,       "Key Input" },
			{ RoutingPoint.MainRecord,  "Record"    },

			{ RoutingPoint.TalkbackScSend, "TB"        },

			{ RoutingPoint.MonitorOut,  "Monitor Out" }
		};

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is RoutingPoint rp)
			{
				if (s_namesByRoutingPoint.TryGetValue(rp, out string result))
				{
					return result;
				}
				else
				{
					// An unlisted point shows its enum identifier, so it stays visible rather than
					// blank.
					return rp.ToString();
				}
			}
			else
			{
				// Null or any non-RoutingPoint value yields empty text instead of throwing.
				return string.Empty;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// UnsetValue tells the binding engine no value was produced, so target-to-source
			// updates leave the source untouched.
			return DependencyProperty.UnsetValue;
		}
	}
}
