/*
 * Builds, for each function group specifier returned for regularity 2, a tree of FunctionGroup
 * objects listing the functions that can be assigned on a channel tile bay. Each tree has a root
 * group whose id comes from the specifier and "ChanTileBayFunctions". Single functions are added
 * to the root in a fixed sequence, with NoFunctionId placeholders between some of them. Named
 * sub-groups ("Menu1", "SwapSwitchSwapPoint") are attached to the root. Bank entries repeat once
 * for each value that AssignerRegularityHelper.AllRegulars yields for regularity 34. A Strips
 * sub-group holds sixteen per-strip groups, numbered from the specifier's Regular value.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
public partial class TileGroups : GroupBuilder
{
  /// <summary>
  /// Works only through locals and the static GroupBuilder helpers: it reads no fields and returns
  /// nothing. Each specifier gets its own new set of FunctionGroup objects built inside the loop,
  /// so no group is shared between iterations.
  /// </summary>
  private void DisposePlugin ()
  {
  // The regularity is kept as a plain int and cast to AssignerRegularity only where it is passed,
  // so the value 2 also serves as the first argument of GetFunctionGroupSpecifiers.
  int regularity = (int) 2;
  // The three nullable arguments are passed without a value and switchNum is passed as 0; these
  // are the only inputs to GetFunctionGroupSpecifiers besides the regularity.
  int? tileBay_1 = new int?();
  int? controlIndex_2 = new int?();
  int switchNum_3 = 0;
  int? paramIndex_4 = new int?();
  // One pass per returned specifier; if the sequence is empty, no group is built.
  foreach (FunctionGroupSpecifier functionGroupSpecifier in GroupBuilder.GetFunctionGroupSpecifiers ((AssignerRegularity) regularity, tileBay_1, controlIndex_2, switchNum_3, paramIndex_4))
  {
    // The specifier turns the base name "ChanTileBayFunctions" into this root's id, so roots built
    // from different specifiers get their ids from their own specifier.
    FunctionGroup parentGroup = new FunctionGroup (functionGroupSpecifier.ToFunctionGroupId ("ChanTileBayFunctions"));
    // The root's first entry is the NoFunctionId placeholder, added before any named function.
    parentGroup.AddFunction (GroupBuilder.NoFunctionId);
    // functionGroup1 and the later functionGroupN locals are other names for a group already
    // created; each block sets one name, an optional regularity, an optional switch range and a
    // location, then makes one AddFunction call.
    FunctionGroup functionGroup1 = parentGroup;
    string functionName1 = "FlipToFaderState.FlipToFaderFunc";
    AssignerRegularity? allowableRegularity1 = new AssignerRegularity?();
    int? minSwitchNum1 = new int?();
    int? maxSwitchNum1 = new int?();
    // Screen is the suggested insertion location for this entry; the next entries use Software.
    AssignerFunctionLocation suggestedInsertion1 = AssignerFunctionLocation.Screen;
    functionGroup1.AddFunction(functionName1, allowableRegularity1, minSwitchNum1, maxSwitchNum1, suggestedInsertion1);
    FunctionGroup functionGroup2 = parentGroup;
    string functionName2 = "TileShowFollowDetailFn";
    AssignerRegularity? allowableRegularity2 = new AssignerRegularity?();
    int? minSwitchNum2 = new int?();
    int? maxSwitchNum2 = new int?();
    AssignerFunctionLocation suggestedInsertion2 = AssignerFunctionLocation.Software;
    functionGroup2.AddFunction(functionName2, allowableRegularity2, minSwitchNum2, maxSwitchNum2, suggestedInsertion2);
    // Unlike the entries around it, this one is limited to regularity 3 and gets both switch
    // bounds set to 0, i.e. the range 0..0.
    parentGroup.AddFunction("QueryManager.QueriedPathLabelFunc", new AssignerRegularity?((AssignerRegularity) 3), new int?(0), new int?(0), AssignerFunctionLocation.Software);
    FunctionGroup functionGroup3 = parentGroup;
    string functionName3 = "QueryManager.QueryState.Bay";
    AssignerRegularity? allowableRegularity3 = new AssignerRegularity?();
    int? minSwitchNum3 = new int?();
    int? maxSwitchNum3 = new int?();
    AssignerFunctionLocation suggestedInsertion3 = AssignerFunctionLocation.Software;
    functionGroup3.AddFunction(functionName3, allowableRegularity3, minSwitchNum3, maxSwitchNum3, suggestedInsertion3);
    // The menu sub-group is numbered from the specifier's Regular value with regularity 2 and 0 as
    // its last argument; "Menu1Group.Default" is the name given to the constructor.
    FunctionGroup functionGroup4 = new FunctionGroup ("Menu1Group.Default", (AssignerRegularity) 2, functionGroupSpecifier.Regular, 0);
    // Attached to the root under the name "Menu1" before its entries are added; the five
    // QuickScroller entries below go straight to functionGroup4.
    parentGroup.AddFunctionGroup (functionGroup4, "Menu1");
    // Each of the five QuickScroller entries uses the same restriction: regularity 3, switch range
    // 0..0, Software location.
    functionGroup4.AddFunction ("QuickScrollerPrev", new AssignerRegularity?((AssignerRegularity) 3), new int?(0), new int?(0), AssignerFunctionLocation.Software);
    functionGroup4.AddFunction ("QuickScrollerPrevHold", new AssignerRegularity?((AssignerRegularity) 3), new int?(0), new int?(0), AssignerFunctionLocation.Software);
    functionGroup4.AddFunction ("QuickScrollerNext", new AssignerRegularity?((AssignerRegularity) 3), new int?(0), new int?(0), AssignerFunctionLocation.Software);
    functionGroup4.AddFunction ("QuickScrollerNextHold", new AssignerRegularity?((AssignerRegularity) 3), new int?(0), new int?(0), AssignerFunctionLocation.Software);
    functionGroup4.AddFunction ("QuickScrollerEnter", new AssignerRegularity?((AssignerRegularity) 3), new int?(0), new int?(0), AssignerFunctionLocation.Software);
    FunctionGroup functionGroup5 = new FunctionGroup ("Menu1Group.Queried", (AssignerRegularity) 2, functionGroupSpecifier.Regular, 0);
    functionGroup5.AddFunction (GroupBuilder.NoFunctionId);
    functionGroup5.AddFunction (GroupBuilder.NoFunctionId);
    functionGroup5.AddFunction (GroupBuilder.NoFunctionId);
    functionGroup5.AddFunction (GroupBuilder.NoFunctionId);
    functionGroup5.AddFunction (GroupBuilder.NoFunctionId);
    FunctionGroup functionGroup6 = parentGroup;
    string functionName4 = "FlipToFaderState.FlipToFaderFunc";
    AssignerRegularity? allowableRegularity4 = new AssignerRegularity?();
    int? minSwitchNum4 = new int?();
    int? maxSwitchNum4 = new int?();
    AssignerFunctionLocation suggestedInsertion4 = AssignerFunctionLocation.Screen;
    functionGroup6.AddFunction(functionName4, allowableRegularity4, minSwitchNum4, maxSwitchNum4, suggestedInsertion4);
    FunctionGroup functionGroup7 = parentGroup;
    // FlipAllFadersFunc is suggested for the Screen location, the same as FlipToFaderFunc.
    string functionName5 = "FlipToFaderState.FlipAllFadersFunc";
    AssignerRegularity? allowableRegularity5 = new AssignerRegularity?();
    int? minSwitchNum5 = new int?();
    int? maxSwitchNum5 = new int?();
    AssignerFunctionLocation suggestedInsertion5 = AssignerFunctionLocation.Screen;
    functionGroup7.AddFunction(functionName5, allowableRegularity5, minSwitchNum5, maxSwitchNum5, suggestedInsertion5);
    FunctionGroup functionGroup8 = parentGroup;
    string functionName6 = "LayerCue";
    AssignerRegularity? allowableRegularity6 = new AssignerRegularity?();
    int? minSwitchNum6 = new int?();
    int? maxSwitchNum6 = new int?();
    AssignerFunctionLocation suggestedInsertion6 = AssignerFunctionLocation.Software;
    functionGroup8.AddFunction(functionName6, allowableRegularity6, minSwitchNum6, maxSwitchNum6, suggestedInsertion6);
    FunctionGroup functionGroup9 = parentGroup;
    string functionName7 = "LayerColor";
    AssignerRegularity? allowableRegularity7 = new AssignerRegularity?();
    int? minSwitchNum7 = new int?();
    int? maxSwitchNum7 = new int?();
    AssignerFunctionLocation suggestedInsertion7 = AssignerFunctionLocation.Software;
    functionGroup9.AddFunction(functionName7, allowableRegularity7, minSwitchNum7, maxSwitchNum7, suggestedInsertion7);
    FunctionGroup functionGroup10 = parentGroup;
    string functionName8 = "PrevLayer";
    // From here the layer entries set the allowed regularity to 2 but still leave both switch
    // bounds null.
    AssignerRegularity? allowableRegularity8 = new AssignerRegularity?((AssignerRegularity) 2);
    int? minSwitchNum8 = new int?();
    int? maxSwitchNum8 = new int?();
    AssignerFunctionLocation suggestedInsertion8 = AssignerFunctionLocation.Software;
    functionGroup10.AddFunction(functionName8, allowableRegularity8, minSwitchNum8, maxSwitchNum8, suggestedInsertion8);
    FunctionGroup functionGroup11 = parentGroup;
    string functionName9 = "PrevLayer";
    AssignerRegularity? allowableRegularity9 = new AssignerRegularity?((AssignerRegularity) 2);
    int? minSwitchNum9 = new int?();
    int? maxSwitchNum9 = new int?();
    AssignerFunctionLocation suggestedInsertion9 = AssignerFunctionLocation.Software;
    functionGroup11.AddFunction(functionName9, allowableRegularity9, minSwitchNum9, maxSwitchNum9, suggestedInsertion9);
    FunctionGroup functionGroup12 = parentGroup;
    string functionName10 = "NextLayer";
    AssignerRegularity? allowableRegularity10 = new AssignerRegularity?((AssignerRegularity) 2);
    int? minSwitchNum10 = new int?();
    int? maxSwitchNum10 = new int?();
    AssignerFunctionLocation suggestedInsertion10 = AssignerFunctionLocation.Software;
    functionGroup12.AddFunction(functionName10, allowableRegularity10, minSwitchNum10, maxSwitchNum10, suggestedInsertion10);
    FunctionGroup functionGroup13 = parentGroup;
    string functionName11 = "NextLayer";
    AssignerRegularity? allowableRegularity11 = new AssignerRegularity?((AssignerRegularity) 2);
    int? minSwitchNum11 = new int?();
    int? maxSwitchNum11 = new int?();
    AssignerFunctionLocation suggestedInsertion11 = AssignerFunctionLocation.Software;
    functionGroup13.AddFunction(functionName11, allowableRegularity11, minSwitchNum11, maxSwitchNum11, suggestedInsertion11);
    // Four NoFunctionId placeholders in a row follow the layer entries on the root.
    parentGroup.AddFunction (GroupBuilder.NoFunctionId);
    parentGroup.AddFunction (GroupBuilder.NoFunctionId);
    parentGroup.AddFunction (GroupBuilder.NoFunctionId);
    parentGroup.AddFunction (GroupBuilder.NoFunctionId);
    FunctionGroup functionGroup14 = parentGroup;
    // ActualTileBankToScreen is restricted to regularity 2 with no switch range.
    string functionName12 = "ActualTileBankToScreen";
    AssignerRegularity? allowableRegularity12 = new AssignerRegularity?((AssignerRegularity) 2);
    int? minSwitchNum12 = new int?();
    int? maxSwitchNum12 = new int?();
    AssignerFunctionLocation suggestedInsertion12 = AssignerFunctionLocation.Software;
    functionGroup14.AddFunction(functionName12, allowableRegularity12, minSwitchNum12, maxSwitchNum12, suggestedInsertion12);
    // Same restriction pattern as QueriedPathLabelFunc: regularity 3, switch range 0..0, Software.
    parentGroup.AddFunction ("Mapped.ScreenFollowSelectMode", new AssignerRegularity?((AssignerRegularity) 3), new int?(0), new int?(0), AssignerFunctionLocation.Software);
    // The swap sub-group is built the same way as the Menu1 group (regularity 2, the specifier's
    // Regular, 0), then attached to the root under "SwapSwitchSwapPoint".
    FunctionGroup functionGroup15 = new FunctionGroup ("SwapSwitchGroup.Bank", (AssignerRegularity) 2, functionGroupSpecifier.Regular, 0);
    parentGroup.AddFunctionGroup (functionGroup15, "SwapSwitchSwapPoint");
    FunctionGroup functionGroup16 = functionGroup15;
    // CallSwapBank and CallSwapAllTiles go into the swap sub-group, not into the root, because
    // functionGroup16 and functionGroup17 refer to functionGroup15.
    string functionName13 = "CallSwapBank";
    AssignerRegularity? allowableRegularity13 = new AssignerRegularity?((AssignerRegularity) 2);
    int? minSwitchNum13 = new int?();
    int? maxSwitchNum13 = new int?();
    AssignerFunctionLocation suggestedInsertion13 = AssignerFunctionLocation.Software;
    functionGroup16.AddFunction(functionName13, allowableRegularity13, minSwitchNum13, maxSwitchNum13, suggestedInsertion13);
    FunctionGroup functionGroup17 = functionGroup15;
    string functionName14 = "CallSwapAllTiles";
    AssignerRegularity? allowableRegularity14 = new AssignerRegularity?((AssignerRegularity) 2);
    int? minSwitchNum14 = new int?();
    int? maxSwitchNum14 = new int?();
    AssignerFunctionLocation suggestedInsertion14 = AssignerFunctionLocation.Software;
    functionGroup17.AddFunction(functionName14, allowableRegularity14, minSwitchNum14, maxSwitchNum14, suggestedInsertion14);
    // One AssignSwapBank entry is added for each value yielded for regularity 34. That value is
    // used as maxSwitchNum and minSwitchNum stays null; for example, values 1, 2 and 3 give three
    // entries with max 1, 2 and 3.
    foreach (int sBankNum in AssignerRegularityHelper.AllRegulars ((AssignerRegularity) 34))
    {
      FunctionGroup functionGroup18 = functionGroup15;
      string functionName15 = "AssignSwapBank";
      AssignerRegularity? allowableRegularity15 = new AssignerRegularity?((AssignerRegularity) 2);
      int? minSwitchNum15 = new int?();
      int? maxSwitchNum15 = new int?(sBankNum);
      AssignerFunctionLocation suggestedInsertion15 = AssignerFunctionLocation.Software;
      functionGroup18.AddFunction(functionName15, allowableRegularity15, minSwitchNum15, maxSwitchNum15, suggestedInsertion15);
    }
    FunctionGroup functionGroup19 = new FunctionGroup ("SwapSwitchGroup.Tile", (AssignerRegularity) 2, functionGroupSpecifier.Regular, 0);
    FunctionGroup functionGroup20 = functionGroup19;
    string functionName16 = "SwapPressTile";
    AssignerRegularity? allowableRegularity16 = new AssignerRegularity?((AssignerRegularity) 2);
    int? minSwitchNum16 = new int?();
    int? maxSwitchNum16 = new int?();
    AssignerFunctionLocation suggestedInsertion16 = AssignerFunctionLocation.Software;
    functionGroup20.AddFunction(functionName16, allowableRegularity16, minSwitchNum16, maxSwitchNum16, suggestedInsertion16);
    functionGroup19.AddFunction (GroupBuilder.NoFunctionId);
    foreach (int control in AssignerRegularityHelper.AllRegulars ((AssignerRegularity) 34))
    {
      functionGroup19.AddFunction (GroupBuilder.NoFunctionId);
    }
    // One NoFunctionId placeholder on the root separates the swap entries from the two bank loops
    // below.
    parentGroup.AddFunction (GroupBuilder.NoFunctionId);
    // The first bank pass adds a BankName and a BankCall entry to the root for each bank value, in
    // that order, each with that bank as its maxSwitchNum. With n values this adds 2n entries.
    foreach (int bank in AssignerRegularityHelper.AllRegulars ((AssignerRegularity) 34))
    {
      FunctionGroup functionGroup21 = parentGroup;
      string functionName17 = "BankName";
      AssignerRegularity? allowableRegularity17 = new AssignerRegularity?((AssignerRegularity) 2);
      int? minSwitchNum17 = new int?();
      int? maxSwitchNum17 = new int?(bank);
      AssignerFunctionLocation suggestedInsertion17 = AssignerFunctionLocation.Software;
      functionGroup21.AddFunction(functionName17, allowableRegularity17, minSwitchNum17, maxSwitchNum17, suggestedInsertion17);
      FunctionGroup functionGroup22 = parentGroup;
      string functionName18 = "BankCall";
      AssignerRegularity? allowableRegularity18 = new AssignerRegularity?((AssignerRegularity) 2);
      int? minSwitchNum18 = new int?();
      int? maxSwitchNum18 = new int?(bank);
      AssignerFunctionLocation suggestedInsertion18 = AssignerFunctionLocation.Software;
      functionGroup22.AddFunction(functionName18, allowableRegularity18, minSwitchNum18, maxSwitchNum18, suggestedInsertion18);
    }
    // The second pass over the same bank values adds four root entries per bank: a NoFunctionId
    // placeholder, then BankName, BankColor and BankCall, each capped at that bank. With n values
    // this adds 4n entries after the 2n from the first pass.
    foreach (int bank in AssignerRegularityHelper.AllRegulars ((AssignerRegularity) 34))
    {
      parentGroup.AddFunction (GroupBuilder.NoFunctionId);
      FunctionGroup functionGroup23 = parentGroup;
      string functionName19 = "BankName";
      AssignerRegularity? allowableRegularity19 = new AssignerRegularity?((AssignerRegularity) 2);
      int? minSwitchNum19 = new int?();
      int? maxSwitchNum19 = new int?(bank);
      AssignerFunctionLocation suggestedInsertion19 = AssignerFunctionLocation.Software;
      functionGroup23.AddFunction(functionName19, allowableRegularity19, minSwitchNum19, maxSwitchNum19, suggestedInsertion19);
      FunctionGroup functionGroup24 = parentGroup;
      string functionName20 = "BankColor";
      AssignerRegularity? allowableRegularity20 = new AssignerRegularity?((AssignerRegularity) 2);
      int? minSwitchNum20 = new int?();
      int? maxSwitchNum20 = new int?(bank);
      AssignerFunctionLocation suggestedInsertion20 = AssignerFunctionLocation.Software;
      functionGroup24.AddFunction(functionName20, allowableRegularity20, minSwitchNum20, maxSwitchNum20, suggestedInsertion20);
      FunctionGroup functionGroup25 = parentGroup;
      string functionName21 = "BankCall";
      AssignerRegularity? allowableRegularity21 = new AssignerRegularity?((AssignerRegularity) 2);
      int? minSwitchNum21 = new int?();
      int? maxSwitchNum21 = new int?(bank);
      AssignerFunctionLocation suggestedInsertion21 = AssignerFunctionLocation.Software;
      functionGroup25.AddFunction(functionName21, allowableRegularity21, minSwitchNum21, maxSwitchNum21, suggestedInsertion21);
    }
    // The strips container gets its id from the specifier with the base name
    // "ChanTileBayFunctions.Strips". It is attached to the root with a null name, unlike the
    // "Menu1" and "SwapSwitchSwapPoint" groups.
    FunctionGroup parentGroup_1 = new FunctionGroup (functionGroupSpecifier.ToFunctionGroupId ("ChanTileBayFunctions.Strips"));
    parentGroup.AddFunctionGroup (parentGroup_1, (string) null);
    // Sixteen strips per specifier, numbered 1 to 16 inclusive.
    for (int strip = 1; strip <= 16 /*0x10*/; ++strip)
    {
      // The strip number is offset by blocks of 16 taken from the specifier's Regular value. For
      // Regular 1, strips 1..16 give groups 1..16. For Regular 2 the offset is (2 - 1) * 16 = 16,
      // so strip 1 gives 17 and strip 16 gives 32. Consecutive Regular values therefore never
      // share a group number.
      int group = strip + (functionGroupSpecifier.Regular - 1) * 16 /*0x10*/;
      // Each strip group uses regularity 1 and the computed group number, with 0 as the last
      // argument. It is then attached to the strips container with a null name.
      FunctionGroup functionGroup26 = new FunctionGroup ("ChanTileBayFunctions.Strip", (AssignerRegularity) 1, group, 0);
      parentGroup_1.AddFunctionGroup (functionGroup26, (string) null);
      FunctionGroup functionGroup27 = functionGroup26;
      // The first three entries of each strip group are FlipAndFollowGroupAssigner functions with
      // no regularity or switch limits, suggested for Software.
      string functionName22 = "FlipAndFollowGroupAssigner.FlipToFader";
      AssignerRegularity? allowableRegularity22 = new AssignerRegularity?();
      int? minSwitchNum22 = new int?();
      int? maxSwitchNum22 = new int?();
      AssignerFunctionLocation suggestedInsertion22 = AssignerFunctionLocation.Software;
      functionGroup27.AddFunction(functionName22, allowableRegularity22, minSwitchNum22, maxSwitchNum22, suggestedInsertion22);
      FunctionGroup functionGroup28 = functionGroup26;
      string functionName23 = "FlipAndFollowGroupAssigner.QueryShowFadersFunc";
      AssignerRegularity? allowableRegularity23 = new AssignerRegularity?();
      int? minSwitchNum23 = new int?();
      int? maxSwitchNum23 = new int?();
      AssignerFunctionLocation suggestedInsertion23 = AssignerFunctionLocation.Software;
      functionGroup28.AddFunction(functionName23, allowableRegularity23, minSwitchNum23, maxSwitchNum23, suggestedInsertion23);
      FunctionGroup functionGroup29 = functionGroup26;
      string functionName24 = "FlipAndFollowGroupAssigner.IsPathLockedFunc";
      AssignerRegularity? allowableRegularity24 = new AssignerRegularity?();
      int? minSwitchNum24 = new int?();
      int? maxSwitchNum24 = new int?();
      AssignerFunctionLocation suggestedInsertion24 = AssignerFunctionLocation.Software;
      functionGroup29.AddFunction(functionName24, allowableRegularity24, minSwitchNum24, maxSwitchNum24, suggestedInsertion24);
      FunctionGroup functionGroup30 = functionGroup26;
      // The fourteen entries from Title down to the PFL switch function all use the Panel location
      // and have no regularity or switch limits. Together with the three entries above and the one
      // below, each strip group receives eighteen entries.
      string functionName25 = "ChanTile.StripFP.FPAdaptor.Title";
      AssignerRegularity? allowableRegularity25 = new AssignerRegularity?();
      int? minSwitchNum25 = new int?();
      int? maxSwitchNum25 = new int?();
      AssignerFunctionLocation suggestedInsertion25 = AssignerFunctionLocation.Panel;
      functionGroup30.AddFunction(functionName25, allowableRegularity25, minSwitchNum25, maxSwitchNum25, suggestedInsertion25);
      FunctionGroup functionGroup31 = functionGroup26;
      string functionName26 = "ChanTile.StripFP.FPAdaptor.TopLeftSwitch";
      AssignerRegularity? allowableRegularity26 = new AssignerRegularity?();
      int? minSwitchNum26 = new int?();
      int? maxSwitchNum26 = new int?();
      AssignerFunctionLocation suggestedInsertion26 = AssignerFunctionLocation.Panel;
      functionGroup31.AddFunction(functionName26, allowableRegularity26, minSwitchNum26, maxSwitchNum26, suggestedInsertion26);
      FunctionGroup functionGroup32 = functionGroup26;
      string functionName27 = "ChanTile.StripFP.FPAdaptor.TopLeftLabel";
      AssignerRegularity? allowableRegularity27 = new AssignerRegularity?();
      int? minSwitchNum27 = new int?();
      int? maxSwitchNum27 = new int?();
      AssignerFunctionLocation suggestedInsertion27 = AssignerFunctionLocation.Panel;
      functionGroup32.AddFunction(functionName27, allowableRegularity27, minSwitchNum27, maxSwitchNum27, suggestedInsertion27);
      FunctionGroup functionGroup33 = functionGroup26;
      string functionName28 = "ChanTile.StripFP.FPAdaptor.Encoder";
      AssignerRegularity? allowableRegularity28 = new AssignerRegularity?();
      int? minSwitchNum28 = new int?();
      int? maxSwitchNum28 = new int?();
      AssignerFunctionLocation suggestedInsertion28 = AssignerFunctionLocation.Panel;
      functionGroup33.AddFunction(functionName28, allowableRegularity28, minSwitchNum28, maxSwitchNum28, suggestedInsertion28);
      FunctionGroup functionGroup34 = functionGroup26;
      string functionName29 = "ChanTile.StripFP.FPAdaptor.EncoderPress";
      AssignerRegularity? allowableRegularity29 = new AssignerRegularity?();
      int? minSwitchNum29 = new int?();
      int? maxSwitchNum29 = new int?();
      AssignerFunctionLocation suggestedInsertion29 = AssignerFunctionLocation.Panel;
      functionGroup34.AddFunction(functionName29, allowableRegularity29, minSwitchNum29, maxSwitchNum29, suggestedInsertion29);
      FunctionGroup functionGroup35 = functionGroup26;
      string functionName30 = "ChanTile.StripFP.FPAdaptor.Encoder.Touch";
      AssignerRegularity? allowableRegularity30 = new AssignerRegularity?();
      int? minSwitchNum30 = new int?();
      int? maxSwitchNum30 = new int?();
      AssignerFunctionLocation suggestedInsertion30 = AssignerFunctionLocation.Panel;
      functionGroup35.AddFunction(functionName30, allowableRegularity30, minSwitchNum30, maxSwitchNum30, suggestedInsertion30);
      FunctionGroup functionGroup36 = functionGroup26;
      string functionName31 = "ChanTile.StripFP.FPAdaptor.BottomLeftSwitch";
      AssignerRegularity? allowableRegularity31 = new AssignerRegularity?();
      int? minSwitchNum31 = new int?();
      int? maxSwitchNum31 = new int?();
      AssignerFunctionLocation suggestedInsertion31 = AssignerFunctionLocation.Panel;
      functionGroup36.AddFunction(functionName31, allowableRegularity31, minSwitchNum31, maxSwitchNum31, suggestedInsertion31);
      FunctionGroup functionGroup37 = functionGroup26;
      string functionName32 = "ChanTile.StripFP.FPAdaptor.BottomLeftLabel";
      AssignerRegularity? allowableRegularity32 = new AssignerRegularity?();
      int? minSwitchNum32 = new int?();
      int? maxSwitchNum32 = new int?();
      AssignerFunctionLocation suggestedInsertion32 = AssignerFunctionLocation.Panel;
      functionGroup37.AddFunction(functionName32, allowableRegularity32, minSwitchNum32, maxSwitchNum32, suggestedInsertion32);
      FunctionGroup functionGroup38 = functionGroup26;
      string functionName33 = "ChanTile.StripFP.FPAdaptor.BottomRightSwitch";
      AssignerRegularity? allowableRegularity33 = new AssignerRegularity?();
      int? minSwitchNum33 = new int?();
      int? maxSwitchNum33 = new int?();
      AssignerFunctionLocation suggestedInsertion33 = AssignerFunctionLocation.Panel;
      functionGroup38.AddFunction(functionName33, allowableRegularity33, minSwitchNum33, maxSwitchNum33, suggestedInsertion33);
      FunctionGroup functionGroup39 = functionGroup26;
      string functionName34 = "ChanTile.StripFP.FPAdaptor.BottomRightLabel";
      AssignerRegularity? allowableRegularity34 = new AssignerRegularity?();
      int? minSwitchNum34 = new int?();
      int? maxSwitchNum34 = new int?();
      AssignerFunctionLocation suggestedInsertion34 = AssignerFunctionLocation.Panel;
      functionGroup39.AddFunction(functionName34, allowableRegularity34, minSwitchNum34, maxSwitchNum34, suggestedInsertion34);
      FunctionGroup functionGroup40 = functionGroup26;
      // These three entries come from StripFaderFP, where the entries above come from StripFP,
      // while Encoder and Encoder.Touch repeat under both names.
      string functionName35 = "ChanTile.StripFaderFP.FPAdaptor.Encoder";
      AssignerRegularity? allowableRegularity35 = new AssignerRegularity?();
      int? minSwitchNum35 = new int?();
      int? maxSwitchNum35 = new int?();
      AssignerFunctionLocation suggestedInsertion35 = AssignerFunctionLocation.Panel;
      functionGroup40.AddFunction(functionName35, allowableRegularity35, minSwitchNum35, maxSwitchNum35, suggestedInsertion35);
      FunctionGroup functionGroup41 = functionGroup26;
      string functionName36 = "ChanTile.StripFaderFP.FPAdaptor.Encoder.Touch";
      AssignerRegularity? allowableRegularity36 = new AssignerRegularity?();
      int? minSwitchNum36 = new int?();
      int? maxSwitchNum36 = new int?();
      AssignerFunctionLocation suggestedInsertion36 = AssignerFunctionLocation.Panel;
      functionGroup41.AddFunction(functionName36, allowableRegularity36, minSwitchNum36, maxSwitchNum36, suggestedInsertion36);
      FunctionGroup functionGroup42 = functionGroup26;
      string functionName37 = "ChanTile.StripFaderFP.FPAdaptor.FaderBackstop";
      AssignerRegularity? allowableRegularity37 = new AssignerRegularity?();
      int? minSwitchNum37 = new int?();
      int? maxSwitchNum37 = new int?();
      AssignerFunctionLocation suggestedInsertion37 = AssignerFunctionLocation.Panel;
      functionGroup42.AddFunction(functionName37, allowableRegularity37, minSwitchNum37, maxSwitchNum37, suggestedInsertion37);
      FunctionGroup functionGroup43 = functionGroup26;
      string functionName38 = "ChanTile.Strip.Disableable.PflSwitch.DisableableSwitchFunction";
      AssignerRegularity? allowableRegularity38 = new AssignerRegularity?();
      int? minSwitchNum38 = new int?();
      int? maxSwitchNum38 = new int?();
      AssignerFunctionLocation suggestedInsertion38 = AssignerFunctionLocation.Panel;
      functionGroup43.AddFunction(functionName38, allowableRegularity38, minSwitchNum38, maxSwitchNum38, suggestedInsertion38);
      // The last entry in each strip group is the only one there that is limited to regularity 3
      // and switch range 0..0, and the only one there suggested for Screen.
      functionGroup26.AddFunction ("DisableTilePflSwitch", new AssignerRegularity?((AssignerRegularity) 3), new int?(0), new int?(0), AssignerFunctionLocation.Screen);
    }
  }
  }
}
}
