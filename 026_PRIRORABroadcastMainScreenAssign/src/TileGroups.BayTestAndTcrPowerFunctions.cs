/*
 * Builds the test function layout for tiles as trees of function groups, where each entry's
 * position follows the order of the AddFunction calls and NoFunctionId entries fill positions that
 * name no function. For every screen-index specifier, SaveResource builds one bay group with the
 * menu, flip, screen, swap-switch and bank-call functions, then sixteen strip subgroups. The tile
 * type passed in prefixes every function id and decides whether bank-call LEDs or placeholders are
 * added. The other two methods build fixed groups for the TcrPowerTile panel at PanelId 0: one
 * with its power functions and stow latch control, one with its test switches and test latch
 * control.
 */
using System;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
	/// <summary>
	/// This class defines function grouping for Tiles
	/// </summary>
	public partial class TileGroups :GroupBuilder
	{
		/// <summary>
		/// Builds one bay group per specifier returned for AssignerRegularity.ScreenIndex.
		/// Concatenating the enum with a string uses the enum's name, so TileType.TcrPowerTile
		/// gives ids such as "TcrPowerTileTile.Bay.TestPushSwitchFunction.Menu1.ArrowLeft.LED1".
		/// </summary>
		private void SaveResource(TileType captionSet)
		{
			// Only TcrPowerTile gets the bank-call LED functions further down; any other type gets
			// placeholders in those positions.
			bool isTcrTestFunction = (captionSet == TileType.TcrPowerTile);

			foreach (var scid in GetFunctionGroupSpecifiers(AssignerRegularity.ScreenIndex))
			{
				// The bay group's id comes from the specifier via ToFunctionGroupId, while the
				// nested menu and swap groups below are keyed by ScreenIndex and scid.Regular
				// through the constructor.
				FunctionGroup tileBay = new FunctionGroup(scid.ToFunctionGroupId( captionSet + "TileBayTestFunctions"));

				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu1.ArrowLeft.LED1",
					null, null, null, AssignerFunctionLocation.Localparameters);

				// Four placeholders sit between the Menu1 LED and the Menu1 subgroup, so the
				// functions that follow keep their positions.
				tileBay.AddFunction(NoFunctionId);
				tileBay.AddFunction(NoFunctionId);
				tileBay.AddFunction(NoFunctionId);
				tileBay.AddFunction(NoFunctionId);

				FunctionGroup fgTestMenu1 = new FunctionGroup(captionSet + "Tile.Menu1Group.Test", AssignerRegularity.ScreenIndex, scid.Regular);
				// The subgroup is attached to the bay first and filled afterwards; the Flip
				// entries after it go back into the bay group itself.
				tileBay.AddFunctionGroup(fgTestMenu1);

				fgTestMenu1.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu1.ArrowLeft",
					null, null, null, AssignerFunctionLocation.Localparameters);
				fgTestMenu1.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu1.ArrowLeft",
					null, null, null, AssignerFunctionLocation.Localparameters);

				fgTestMenu1.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu1.ArrowRight",
					null, null, null, AssignerFunctionLocation.Localparameters);
				fgTestMenu1.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu1.ArrowRight",
					null, null, null, AssignerFunctionLocation.Localparameters);

				fgTestMenu1.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu1.Enter",
					null, null, null, AssignerFunctionLocation.Localparameters);
				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu1.Flip",
					null, null, null, AssignerFunctionLocation.Localparameters);
				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu1.Flip",
					null, null, null, AssignerFunctionLocation.Localparameters);

				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.ArrowLeft.LED1",
					null, null, null, AssignerFunctionLocation.Localparameters);

				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.ArrowRight.LED1",
					null, null, null, AssignerFunctionLocation.Localparameters);

				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.ArrowLeft",
					null, null, null, AssignerFunctionLocation.Localparameters);
				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.ArrowLeft",
					null, null, null, AssignerFunctionLocation.Localparameters);

				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.ArrowRight",
					null, null, null, AssignerFunctionLocation.Localparameters);
				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.ArrowRight",
					null, null, null, AssignerFunctionLocation.Localparameters);

				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.Menu",
					null, null, null, AssignerFunctionLocation.Localparameters);
				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.Menu",
					null, null, null, AssignerFunctionLocation.Localparameters);

				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.User",
					null, null, null, AssignerFunctionLocation.Localparameters);
				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Menu2.User",
					null, null, null, AssignerFunctionLocation.Localparameters);

				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bay.Screen",
					null, null, null, AssignerFunctionLocation.Localparameters);
				tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bay.Screen",
					null, null, null, AssignerFunctionLocation.Localparameters);

				FunctionGroup fgSwapSwitch = new FunctionGroup(captionSet + "Tile.SwapSwitchGroup.Test", AssignerRegularity.ScreenIndex, scid.Regular);
				// Unlike the other subgroups, this one is attached under the extra name
				// "SwapSwitchSwapPoint".
				tileBay.AddFunctionGroup(fgSwapSwitch, "SwapSwitchSwapPoint");

				//SwapPointSwapButton
				fgSwapSwitch.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bay.Swap",
					null, null, null, AssignerFunctionLocation.Localparameters);
				fgSwapSwitch.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bay.Swap",
					null, null, null, AssignerFunctionLocation.Localparameters);

				//SwapPointBankCallButtons
				foreach (int swapSwitchIndex in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SwapSwitch))
				{
					// Adds one Bank.Call per swap-switch regular and passes that regular as the
					// fourth argument, where the entries above pass null.
					fgSwapSwitch.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bank.Call", null, null, swapSwitchIndex, AssignerFunctionLocation.Localparameters);
				}

				// Both branches add 1 + 2 × N entries for N swap switches, so the layout that
				// follows lines up the same way for every tile type. The only difference is the
				// first entry: a placeholder for TCR tiles and Bay.Screen.LED1 for the others.
				if (isTcrTestFunction)
				{
					tileBay.AddFunction(NoFunctionId);

					foreach (int i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SwapSwitch))
					{
						tileBay.AddFunction(NoFunctionId);
						tileBay.AddFunction(NoFunctionId);
					}  // end for
				}
				else
				{
					tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bay.Screen.LED1",
						null, null, null, AssignerFunctionLocation.Localparameters);

					foreach (int i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SwapSwitch))
					{
						tileBay.AddFunction(NoFunctionId);
						tileBay.AddFunction(NoFunctionId);
					}
				}

				// Each swap switch takes four positions in either case. For a TCR tile these are
				// LED1, a placeholder, LED2, then Bank.Call; for other tiles they are three
				// placeholders, then Bank.Call.
				foreach (int swapSwitchIndex in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SwapSwitch))
				{
					if (isTcrTestFunction)
					{
						// LED modelled by the USB LED assigner, for a TCR-tile only
						tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bank.Call.LED1",
							null, null, swapSwitchIndex, AssignerFunctionLocation.Localparameters);

						tileBay.AddFunction(NoFunctionId);

						tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bank.Call.LED2",
							null, null, swapSwitchIndex, AssignerFunctionLocation.Localparameters);
					}
					else
					{
						tileBay.AddFunction(NoFunctionId);
						tileBay.AddFunction(NoFunctionId);
						tileBay.AddFunction(NoFunctionId);
					}
					tileBay.AddFunction(captionSet + "Tile.Bay.TestPushSwitchFunction.Bank.Call",
						null, null, swapSwitchIndex, AssignerFunctionLocation.Localparameters);
				}

				//now conclude by adding strips - we support up to 16 strips
				FunctionGroup fgStrips = new FunctionGroup(scid.ToFunctionGroupId(captionSet + "TileBayTestFunctions.Strips"));
				// The strips container gets its id from the specifier as the bay group does, and
				// the strip groups inside it are keyed by StripPosition.
				tileBay.AddFunctionGroup(fgStrips);
				for (int i = 1; i <= 16; i++)
				{
					// Gives each screen its own block of sixteen strip numbers. With scid.Regular
					// 1, i = 1..16 maps to 1..16; with Regular 2, i = 3 gives 3 + 16 = 19, and
					// that block covers 17..32.
					int regularIndex = i + (scid.Regular - 1) * 16;

					// Every strip group gets the same id text and differs only by its
					// StripPosition regular.
					FunctionGroup fgStrip = new FunctionGroup(captionSet + "TileBayTestFunctions.Strip", AssignerRegularity.StripPosition, regularIndex);
					fgStrips.AddFunctionGroup(fgStrip);

					//first four functions are built using specified IDs
					fgStrip.AddFunction(NoFunctionId);
					fgStrip.AddFunction(NoFunctionId);
					fgStrip.AddFunction(NoFunctionId);
					fgStrip.AddFunction(NoFunctionId);

					// This switch passes 0 as its fourth argument, where the other strip functions
					// pass null.
					fgStrip.AddFunction(captionSet + "Tile.Strip.TestPushSwitchFunction.TopLeftFPSwitch", null, null, 0, AssignerFunctionLocation.Localparameters);

					//skip a function which is built using ID only 
					fgStrip.AddFunction(NoFunctionId);

					// The encoder is added as three separate functions: the encoder itself, its
					// switch and its touch.
					fgStrip.AddFunction(captionSet + "Tile.Strip.TestEncoderFunction", null, null, null, AssignerFunctionLocation.Localparameters);
					fgStrip.AddFunction(captionSet + "Tile.Strip.TestEncoderFunction.Switch", null, null, null, AssignerFunctionLocation.Localparameters);
					fgStrip.AddFunction(captionSet + "Tile.Strip.TestEncoderFunction.Touch", null, null, null, AssignerFunctionLocation.Localparameters);

					fgStrip.AddFunction(captionSet + "Tile.Strip.TestPushSwitchFunction.BottomLeftFPSwitch", null, null, null, AssignerFunctionLocation.Localparameters);

					//skip a function which is built using ID only 
					fgStrip.AddFunction(NoFunctionId);

					fgStrip.AddFunction(captionSet + "Tile.Strip.TestPushSwitchFunction.BottomRightFPSwitch", null, null, null, AssignerFunctionLocation.Localparameters);

					//skip a function which is built using ID only 
					fgStrip.AddFunction(NoFunctionId);

					// The fader function is added twice in a row, so it takes two consecutive
					// positions.
					fgStrip.AddFunction(captionSet + "Tile.Strip.TestFaderFunction", null, null, null, AssignerFunctionLocation.Localparameters);
					fgStrip.AddFunction(captionSet + "Tile.Strip.TestFaderFunction", null, null, null, AssignerFunctionLocation.Localparameters);

					fgStrip.AddFunction(captionSet + "Tile.Strip.TestPushSwitchFunction.BackstopPflSwitch", null, null, null, AssignerFunctionLocation.Localparameters);
					fgStrip.AddFunction(captionSet + "Tile.Strip.TestPushSwitchFunction.PflSwitch", null, null, null, AssignerFunctionLocation.Localparameters);
					//skip a function which is built using ID only 
					fgStrip.AddFunction(NoFunctionId);
				}  // end for each strip				
			}
		}
	
		/// <summary>
		/// Builds the TcrPowerTile functions at PanelId 0 from three locations: a mapped standby
		/// function, two global PowerManager entries and local PSU status. It also creates a mapped
		/// control group with a single stowed-latch control. Both groups exist only as local
		/// objects in this method.
		/// </summary>
		private void RemoveTreeNode()
		{
			FunctionGroup tcrPowerTile = new FunctionGroup("TcrPowerTile.Functions", AssignerRegularity.PanelId, 0, 0);

			tcrPowerTile.AddFunction("Mapped.ScreenInStandbyGenericFunction", 
				AssignerRegularity.PanelId, 0, 0, AssignerFunctionLocation.Mapped);
			tcrPowerTile.AddFunction("PowerManager.PowerStatus",
				AssignerRegularity.PanelId, 0, 0, AssignerFunctionLocation.Globalparameters);
			tcrPowerTile.AddFunction("PowerManager.RequestShutdown",
				AssignerRegularity.PanelId, 0, 0, AssignerFunctionLocation.Globalparameters);
			// The two PsuPowerStatus entries differ only in their last argument, 0 and 1.
			tcrPowerTile.AddFunction("PsuPowerStatus",
				AssignerRegularity.PanelId, 0, 0, AssignerFunctionLocation.Localparameters);
			tcrPowerTile.AddFunction("PsuPowerStatus",
				AssignerRegularity.PanelId, 0, 1, AssignerFunctionLocation.Localparameters);

			ControlGroup stowControls = new ControlGroup("TcrPowerTile.Stow.Controls", AssignerRegularity.PanelId, 0, 0, AssignerControlLocation.Mapped);
			stowControls.AddControl("TcrPowerTile.Console.Stowed.Latch", null, null, null, AssignerControlLocation.Mapped);
		}

		/// <summary>
		/// Builds the test counterparts for the TcrPowerTile panel: local test push-switch
		/// functions, with null in every regularity argument, plus a control group for the stow
		/// test latch.
		/// </summary>
		private void NavigateDockingPane()
		{
			FunctionGroup testFunctions = new FunctionGroup("TcrPowerTile.TestFunctions", AssignerRegularity.PanelId, 0, 0);
			 
			//switches on the Test TCR Surface Mount Power supply
			testFunctions.AddFunction("TcrPowerTile.TestPushSwitchFunction.Standby.Switch", null, null, null, AssignerFunctionLocation.Localparameters);
			// Power.Switch is added twice, followed by its LED and then the stowed function, so
			// the test group's order is standby, power, power, LED, stowed.
			testFunctions.AddFunction("TcrPowerTile.TestPushSwitchFunction.Power.Switch", null, null, null, AssignerFunctionLocation.Localparameters);
			testFunctions.AddFunction("TcrPowerTile.TestPushSwitchFunction.Power.Switch", null, null, null, AssignerFunctionLocation.Localparameters);
			testFunctions.AddFunction("TcrPowerTile.TestPushSwitchFunction.Power.Switch.LED1", null, null, null, AssignerFunctionLocation.Localparameters);
			testFunctions.AddFunction("TcrPowerTile.TestPushSwitchFunction.Stowed.Function", null, null, null, AssignerFunctionLocation.Localparameters);

			// Uses the same PanelId 0 and mapped group location as the non-test stow control group
			// above.
			ControlGroup stowTestControls = new ControlGroup("TcrPowerTile.Stow.TestControls", AssignerRegularity.PanelId, 0, 0, AssignerControlLocation.Mapped);
			stowTestControls.AddControl("TcrPowerTile.TestLatchSwitch.Stowed.Control", null, null, null, AssignerControlLocation.Globalparameters);
		}
	}
}
