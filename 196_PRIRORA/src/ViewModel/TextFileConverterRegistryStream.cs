using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.RalneRen.Platform;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace ViewModel
{
	/// <summary>
	/// Represents the spine of a drop-down menu sub-hierarchy for a specified menu
	/// </summary>
	internal sealed class TextFileConverterRegistryStream : DriveLayoutRegistryStream
	{
		#region Field and Property Instances
		
		/// <summary>
		/// Count number for tracking versionSet to calculate the lines per column
		/// </summary>
		public  const int versionSet = 12;

		private static readonly AssignerRegularity[] lastVersion;

		/// <summary>
		/// The ordering of the menus
		/// </summary>
		static TextFileConverterRegistryStream()
		{
			List<AssignerRegularity> enumerable;
			// The dry/wet layout interleaves each dry or wet entry after a main path type. The
			// order of this list is the order of the menus.
			if ( !Options.Options.HasDryPaths )
			{
				enumerable = new List<AssignerRegularity>();
				enumerable.Add( AssignerRegularity.StereoPath );
				enumerable.Add( AssignerRegularity.StereoOutput );
				enumerable.Add( AssignerRegularity.AuxilliaryBus );
				enumerable.Add( AssignerRegularity.CueSend );

			}
			else
			{
				enumerable = new List<AssignerRegularity>();
				enumerable.Add( AssignerRegularity.StereoPath );
				enumerable.Add( AssignerRegularity.DrynessLeft );
				enumerable.Add( AssignerRegularity.StereoOutput );
				enumerable.Add( AssignerRegularity.WetnessLeft );
				enumerable.Add( AssignerRegularity.AuxilliaryBus );
				enumerable.Add( AssignerRegularity.DrynessRight );
				enumerable.Add( AssignerRegularity.CueSend );
				enumerable.Add( AssignerRegularity.WetnessRight );
			}

			if ( Options.Options.HasMatrices )
			{
				enumerable.Add( AssignerRegularity.MatrixSend );
			}
			if ( Options.Options.HasTalkbackPaths )
			{
				enumerable.Add( AssignerRegularity.TalkbackPath );
			}
			if ( Options.Options.HasSoloBussesAndChans )
			{
				enumerable.Add( AssignerRegularity.SoloBusPath );
			}
			if ( Options.Options.HasTrackBusPaths )
			{
				enumerable.Add( AssignerRegularity.TrackBusPath );
			}
			if ( Options.Options.HasMixMinusPaths )
			{
				enumerable.Add( AssignerRegularity.MixMinusPath );
			}
			// Headphones is always added last, whatever options are set.
			enumerable.Add( AssignerRegularity.HeadphonesPath );

			TextFileConverterRegistryStream.lastVersion = enumerable.ToArray();
		}

		private Dictionary<AssignerRegularity, MenuListNode> valuesPosition = new Dictionary<AssignerRegularity, MenuListNode>();

		#endregion

		#region Constructor
		public TextFileConverterRegistryStream ()
		{
		}
		#endregion

		#region Methods

		/// <summary>
		/// Starts monitoring the path labels of the listed regularities
		/// </summary>
		public void ClearStream()
		{
			// Monitors exactly the regularities that get menus, so that labels are available when
			// ProcessSolution looks them up.
			PathLabelsMonitor.MonitorRegularities( TextFileConverterRegistryStream.lastVersion );
		}

		

			/// <summary> Method to GET a label, and if it isn't there, use the default. </summary>
		///
		/// <param name="valuesDisposed">Regularity of Path.</param>
		/// <param name="currentPath">Regular of the item.</param>
		/// <param name="currentWindow">   Display Number of the item.</param>
		///
		/// <returns>	The path label. </returns>


		private static string ProcessSolution(AssignerRegularity valuesDisposed, int currentPath, int currentWindow)
		{
			// Falls back to the display number, formatted with invariant culture, when no path
			// label is known yet.
			return PathLabelsMonitor.GetPathLabel(valuesDisposed, currentPath) ?? currentWindow.ToString(CultureInfo.InvariantCulture);

		}

		/// <summary>
		/// Determines the collections of path/layer sub-menus for a complete hierarchy under these submenus.
		/// </summary>
		/// <returns>
		/// The complete collection of path/layer sub-menus after filtering, trimming and splitting apart portions of the collection.
		/// </returns>
		public List<MenuListNode> ResolveDirectory ()
		{
			List<MenuListNode> list = new List<MenuListNode>();

			// Walks the fixed ordering rather than the dictionary, so menus come out in a stable
			// order and missing entries are skipped.
			foreach ( var regularity in TextFileConverterRegistryStream.lastVersion )
			{
				if ( valuesPosition.TryGetValue ( regularity, out MenuListNode pipe ) )
				{
                    // Drop if there are no children here
					if ( pipe.ReadOnlyChildren.Count > 0 )
						list.Add( pipe );
				}
			}
			return list;
		}

        /// <summary>
        /// Builds the sub-menus for each listed regularity.
        /// </summary>
        public void ToggleWindow()
		{
			foreach ( var value in TextFileConverterRegistryStream.lastVersion )
			{
				this.SelectToolbar( value );
			}
		}

		/// <summary>
		/// Compute the menu list for menu items with similar contents
		/// </summary>

		private void SelectToolbar(AssignerRegularity valuesDisposed)
        {

            // Ignores regularities outside the configured ordering, so valuesPosition never holds
            // a key that ResolveDirectory would not visit.
            if ( !TextFileConverterRegistryStream.lastVersion.Contains(valuesDisposed) ) { return; };

			// Recreates the dictionary if it has been cleared to null.
			var supper = valuesPosition ?? (valuesPosition = new Dictionary<AssignerRegularity, MenuListNode>());

			string title = AssignerRegularityHelper.LongLabel(valuesDisposed);

			MenuListNode profile = HideVector(title);

			// The display-to-regular map and the visible display numbers are read together and
			// indexed in step, so position i in the visible list must have a matching key in the
			// map.
			var map = PathNumberMapViewer.PathNumMapViewer.TheViewer.GetDisplayToRegular(valuesDisposed);
			var displayNumbersWithNames = PathNumberMapViewer.PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(valuesDisposed);

			int num = map.Count;
			// Runs one-based over the map's count and reads displayNumbersWithNames[i - 1]. A
			// visible list shorter than the map would throw here.
			for ( int i = 1; i <= num; i ++)
			{
				int currentWindow = displayNumbersWithNames[i - 1];
				int currentPath = map[currentWindow];
				string item = ProcessSolution( valuesDisposed, currentPath, currentWindow );

				// Only regularities with a fader get items. A regularity without one leaves the
				// submenu empty, and it is then not stored below, and any earlier submenu is removed.
				if ( PathRegularityConfig.HasFader( valuesDisposed ) )
				{
					var attribs = new SoftKeyFunctionMenuItem( item, "FaderGain", valuesDisposed, currentPath, 0, AssignerFunctionLocation.EncoderContextMenu, true, item);
					profile.AddChild(new FunctionMenuListNode(attribs));
				}
			}

			if (profile.HasSubMenu)
			{
				// The submenu is stored only when it gained items. It is split into columns of
				// versionSet lines each, so 30 items become columns of 12, 12 and 6.
				supper[valuesDisposed] = profile.FragmentNodeItems(displayNumbersWithNames, TextFileConverterRegistryStream.versionSet);
			}
			else
			{
				supper.Remove(valuesDisposed);
			}
		}
		#endregion
	}
}
