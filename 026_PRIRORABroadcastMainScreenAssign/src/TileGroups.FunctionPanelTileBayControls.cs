/*
 * Builds the assigner control-group tree for one caption set's tile bay controls. For every tile
 * specifier, ConnectWindow makes a top group and adds to it the two menu halves, a quick-scroll
 * subgroup, a swap subgroup, the per-bank controls and a strips subgroup of sixteen strip groups.
 * The quad and non-quad sets differ only in which entries are real controls and which are dummies.
 * Each branch adds the same number of entries in the same order, so the two layouts match slot for
 * slot.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders {
	public partial class TileGroups : GroupBuilder {

		/// <summary>
		/// captionSet sets the name prefix and, through isQuad, picks which layout branches run
		/// below; any TileType other than Quad takes the non-quad branches.
		/// </summary>
		private void ConnectWindow(TileType captionSet) {

			// One full set of bay controls is built for each tile specifier. Every name but the PFL
			// switch's disable control (one ChanTile control that all caption sets share) is
			// prefixed with captionSet, so each caption set gets its own distinct control names.
			var tileGroups = GroupBuilder.GetControlGroupSpecifiers(AssignerRegularity.Tile);
			bool isQuad = captionSet == TileType.Quad;
			// Always the negation of isQuad, so exactly one layout is chosen at each branch below.
			bool isSystem = captionSet != TileType.Quad;
			foreach ( var tileGroup in tileGroups) {

				var topGroup = new ControlGroup(tileGroup.ToControlGroupId(captionSet + "TileBayControls"));

				// Top-level tile components

				topGroup.AddControl(captionSet + "Tile.Bay.Menu1.BitmapDisplay");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu1.BitmapDisplay.FlipToFader");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu1.BitmapDisplay.ShowFollowDetail");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu1.BitmapDisplay.QueriedPathLabel");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu1.BitmapDisplay.QueryState");

				// The quick-scroll subgroup takes its regularity and regular from the current tile
				// specifier, so its name is the same for every tile. The arrows and Enter go into
				// this subgroup, while the Flip controls after it go back to the top group.
				var quickscroll = new ControlGroup(captionSet + "TileQuickScrollSelectorGroup", tileGroup.Regularity, tileGroup.Regular, 0);
				topGroup.AddControlGroup(quickscroll);
				quickscroll.AddControl(captionSet + "Tile.Bay.Menu1.ArrowLeft");
				quickscroll.AddControl(captionSet + "Tile.Bay.Menu1.ArrowLeft.PH");
				quickscroll.AddControl(captionSet + "Tile.Bay.Menu1.ArrowRight");
				quickscroll.AddControl(captionSet + "Tile.Bay.Menu1.ArrowRight.PH");
				quickscroll.AddControl(captionSet + "Tile.Bay.Menu1.Enter");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu1.Flip");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu1.Flip.PH");

				// Second half of the tile

				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.BitmapDisplay");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.Bar");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.ArrowLeft");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.ArrowLeft.PH");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.ArrowRight");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.ArrowRight.PH");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.Menu");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.Menu.PH");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.User");
				topGroup.AddControl(captionSet + "Tile.Bay.Menu2.User.PH");
				topGroup.AddControl(captionSet + "Tile.Bay.Screen");
				topGroup.AddControl(captionSet + "Tile.Bay.Screen.PH");

				// Bank switching

				var swap = new ControlGroup(captionSet + "TileSwapSwitchGroup", tileGroup.Regularity, tileGroup.Regular, 0);
				topGroup.AddControlGroup(swap);

				swap.AddControl(captionSet + "Tile.Bay.Swap");
				swap.AddControl(captionSet + "Tile.Bay.Swap.PH");

				// Adds one Bank.Call.PH entry per Ro regular inside the swap group; the matching
				// Bank.Call controls without .PH are added to the top group further down.
				foreach (var regular in AssignerRegularity.Ro.AllRegulars()) {
					swap.AddControl(captionSet + "Tile.Bay.Bank.Call.PH", regular: regular);
				}

				// Per-Bank
				if(isSystem)
				{
					// Non-quad sets fill the quad bitmap slots with dummies: one for the display,
					// then two per Ro regular for Name and Selected, the same count the quad
					// branch adds.
					topGroup.AddDummyControl();
					foreach (var regular in AssignerRegularity.Ro.AllRegulars())
					{
						topGroup.AddDummyControl();
						topGroup.AddDummyControl();
					}

				}
				else
				{
					topGroup.AddControl(captionSet + "Tile.Bay.Bank.QuadBitmapDisplay");
					foreach (var regular in AssignerRegularity.Ro.AllRegulars())
					{
						topGroup.AddControl(captionSet + "Tile.Bay.Bank.QuadBitmapDisplay.Name", regular: regular);
						topGroup.AddControl(captionSet + "Tile.Bay.Bank.QuadBitmapDisplay.Selected", regular: regular);

					}

				}


				foreach (var regular in AssignerRegularity.Ro.AllRegulars()) {
					// For each bank, the non-quad set adds three real display controls and the
					// quad set adds three dummies; Bank.Call is added in both cases.
					if (isSystem) {
						topGroup.AddControl(captionSet + "Tile.Bay.Bank.BitmapDisplay", regular: regular);
						topGroup.AddControl(captionSet + "Tile.Bay.Bank.BitmapDisplay.Name", regular: regular);
						topGroup.AddControl(captionSet + "Tile.Bay.Bank.Flag", regular: regular);
					}
					else {
						topGroup.AddDummyControl();
						topGroup.AddDummyControl();
						topGroup.AddDummyControl();
					}
					topGroup.AddControl(captionSet + "Tile.Bay.Bank.Call", regular: regular);
				}

				// Strips

				{
					var stripsGroup = new ControlGroup(tileGroup.ToControlGroupId(captionSet + "TileBayControls.Strips"));
					topGroup.AddControlGroup(stripsGroup);
					// Each tile owns sixteen consecutive strip numbers starting at (Regular - 1) *
					// 16 + 1: tile 1 covers strips 1 to 16, and tile 3 covers 33 to 48.
					var base_regular = (tileGroup.Regular - 1) * 16 + 1;
					for(int aStrip=base_regular;aStrip<base_regular+16;aStrip++) {
						// Every strip group has the same name and is told apart by
						// AssignerRegularity.Strip and its strip number.
						var strip = new ControlGroup(captionSet + "TileBayControls.Strip", AssignerRegularity.Strip, aStrip, 0);
						stripsGroup.AddControlGroup(strip);
						if(isQuad) {
							// Only the quad set gets these three strip bitmap controls, which pass
							// regular 0 explicitly; the non-quad set puts three dummies in their
							// place.
							strip.AddControl(captionSet + "Tile.Strip.BitmapDisplay.FlipToFader", regular: 0);
							strip.AddControl(captionSet + "Tile.Strip.BitmapDisplay.QueryFaders", regular: 0);
							strip.AddControl(captionSet + "Tile.Strip.BitmapDisplay.IsPathLocked", regular: 0);
						}
						else {
							strip.AddDummyControl();
							strip.AddDummyControl();
							strip.AddDummyControl();
						}

						// The remaining strip controls are added the same way for both layouts.
						strip.AddControl(captionSet + "Tile.Strip.FPLabel");
						strip.AddControl(captionSet + "Tile.Strip.TopLeftFPSwitch");
						strip.AddControl(captionSet + "Tile.Strip.TopLeftFPSwitch.Label");
						strip.AddControl(captionSet + "Tile.Strip.Encoder.Position");
						strip.AddControl(captionSet + "Tile.Strip.Encoder.Switch");
						strip.AddControl(captionSet + "Tile.Strip.Encoder.Touch");
						strip.AddControl(captionSet + "Tile.Strip.BottomLeftFPSwitch");
						strip.AddControl(captionSet + "Tile.Strip.BottomLeftFPSwitch.Label");
						strip.AddControl(captionSet + "Tile.Strip.BottomRightFPSwitch");
						strip.AddControl(captionSet + "Tile.Strip.BottomRightFPSwitch.Label");
						strip.AddControl(captionSet + "Tile.Strip.Fader.Position");
						strip.AddControl(captionSet + "Tile.Strip.Fader.Touch");
						strip.AddControl(captionSet + "Tile.Strip.Fader.Backstop");
						strip.AddControl(captionSet + "Tile.Strip.PflSwitch");
						// NOTE: sadly "Enable" can't be used here as an enable switch
						// because it says we Must Not restore fader state during a ControlGroupId change
						// which means the control system will assume it is disabled after a push.
						// We have to use is "IsInputDisabled" state as an inverted enable and draw greyscale on the PFL
						strip.AddControl("ChanTile.Strip.Disableable.PflSwitch.IsInputDisabled");
						
					}
				}


			}

		}
	}
}
