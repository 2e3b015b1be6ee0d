using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    /// <summary>
    /// Builds and caches one "Console Functions" tree per event menu type; the cache and the build
    /// share one lock.
    /// </summary>
    internal sealed class EventConsoleFunctionsMenuBuilder : MenuBuilderBase
    {
        private readonly Dictionary<MenuListsManager.EventMenuType, PRIRORA.UIFramework.MenuListNode> rootColor = new Dictionary<MenuListsManager.EventMenuType, PRIRORA.UIFramework.MenuListNode>();
        private readonly object namesToken = new object();

        /// <summary>
        /// Builds on first request, then returns the cached tree. The lock keeps two threads from
        /// building the same type at once.
        /// </summary>
        public PRIRORA.UIFramework.MenuListNode PublishPackage(MenuListsManager.EventMenuType captionSet)
        {
            lock (namesToken)
            {
                if (!rootColor.ContainsKey(captionSet))
                {
                    QuoteReference(captionSet);
                }
                return rootColor[captionSet];
            }
        }

        /// <summary>
        /// Builds the "Automation" cue menu. Every key carries generatorID as its regular, so the
        /// cue functions target that instance.
        /// </summary>
        private PRIRORA.UIFramework.MenuListNode FormatStub(PRIRORA.ViewModel.MenuLists.MenuListsManager.EventMenuType captionSet, string urlInitialized, int generatorID)
        {
            var fpcCr = NavigateBuilder(caption: "Automation");
            var fpcNextCueMenuItem = new SoftKeyFunctionMenuItem(displayName: "Fire Next", fnName: "Cue Navigator Fire Next", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, regular: generatorID, extra: 0, 
                functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: urlInitialized);
            fpcCr.AddChild(new FunctionMenuListNode(fpcNextCueMenuItem));
            var fpcPrevCueMenuItem = new SoftKeyFunctionMenuItem(displayName: "Fire Prev", fnName: "Cue Navigator Fire Prev", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, regular: generatorID, extra: 0, 
                functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: urlInitialized);
            fpcCr.AddChild(new FunctionMenuListNode(fpcPrevCueMenuItem));
            var saveSceneMenuItem = new SoftKeyFunctionMenuItem(displayName: "Save Scene", fnName: "Cue Navigator Store", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, regular: generatorID, extra: 0, 
                functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: urlInitialized);
            fpcCr.AddChild(new FunctionMenuListNode(saveSceneMenuItem));
            var enableAllInputsMenuItem = new SoftKeyFunctionMenuItem(displayName: "Arm All Input Actions", fnName: "Cue Navigator EnableAllInputs", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, regular: generatorID, extra: 0, 
                functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: urlInitialized);
            fpcCr.AddChild(new FunctionMenuListNode(enableAllInputsMenuItem));
            var disableAllInputsMenuItem = new SoftKeyFunctionMenuItem(displayName: "Disarm All Input Actions", fnName: "Cue Navigator DisableAllInputs", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, regular: generatorID, extra: 0, 
                functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: urlInitialized);
            fpcCr.AddChild(new FunctionMenuListNode(disableAllInputsMenuItem));
            var enableAllOutputsMenuItem = new SoftKeyFunctionMenuItem(displayName: "Arm All Output Actions", fnName: "Cue Navigator EnableAllOutputs", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, regular: generatorID, extra: 0, 
                functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: urlInitialized);
            fpcCr.AddChild(new FunctionMenuListNode(enableAllOutputsMenuItem));
            var disableAllOutputsMenuItem = new SoftKeyFunctionMenuItem(displayName: "Disarm All Output Actions", fnName: "Cue Navigator DisableAllOutputs", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, regular: generatorID, extra: 0, 
                functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: urlInitialized);
            fpcCr.AddChild(new FunctionMenuListNode(disableAllOutputsMenuItem));
            return fpcCr;
        }

        /// <summary>
        /// Must run under namesToken; PublishPackage takes it before calling.
        /// </summary>
        private void QuoteReference(PRIRORA.ViewModel.MenuLists.MenuListsManager.EventMenuType captionSet)
        {
            if (!rootColor.ContainsKey(captionSet))
            {
                var cueRoot = NavigateBuilder("Console Functions");
                // The root is cached before its children are added, so anything reading it during
                // the build sees a partial tree.
                rootColor[captionSet] = cueRoot;
                // The loop stops after the first instance, so the submenus are added to cueRoot
                // only once.
                foreach (var i in PRIRORA.NetworkTypes.AssignerRegularityHelper.AllRegulars(AssignerRegularity.CommandCardDisplaySelectItem))
                {
                    var pathLabel = "Console";
                    // With per-recorder rehearse a single key is offered; with global record
                    // return a submenu of global and group keys follows.
                    if (Options.Options.HasPerRecorderRehearseMode)
                    {
                        // Rehearse 'menu'
                        var rehearseMenuItem = new SoftKeyFunctionMenuItem(displayName: "Rehearse Mode", 
                            fnName: "GlobalRehearseMode", 
                            assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, 
                            regular: i, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, 
                            hideFromEzUi: false, shorthandName: null, logicalButtonLabel: pathLabel + ": Rehearse");
                        cueRoot.AddChild(new FunctionMenuListNode(rehearseMenuItem));
                    }
                    if (Options.Options.HasGlobalRecordReturnInSwitching)
                    {
                        // Rehearse 'menu'
                        var rehearseMenu = NavigateBuilder("Rehearse Mode");
                        // Each pair is display name then function name; the five keys differ only
                        // in the function they drive.
                        foreach (var item in new[]
                            {
                                new MenuEntry<string, string>("Global Reh Enabled", "RehearseMode"),
                                new MenuEntry<string, string>("Reh Group 1 Enabled", "Group1RehearseMode"),
                                new MenuEntry<string, string>("Reh Group 2 Enabled", "Group2RehearseMode"),
                                new MenuEntry<string, string>("Reh Group 3 Enabled", "Group3RehearseMode"),
                                new MenuEntry<string, string>("Reh Group 4 Enabled", "Group4RehearseMode")
                            })
                        {
                            rehearseMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(displayName: item.DisplayName,
                                    fnName: item.FnName,
                                    assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem,
                                    regular: i, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora,
                                    hideFromEzUi: false, shorthandName: pathLabel)));
                        }
                        cueRoot.AddChild(rehearseMenu);
                    }
                    if (Options.Options.HasProductionAutomation)
                    {
                        // Production auto menu
                        var productionAutoMenuItem = new SoftKeyFunctionMenuItem(displayName: "Production Auto Enable", 
                            fnName: "ProductionAutomationEnable", 
                            assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, 
                            regular: i, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, 
                            hideFromEzUi: false, shorthandName: pathLabel);
                        cueRoot.AddChild(new FunctionMenuListNode(productionAutoMenuItem));
                    }
                    // Mute group masters are always added, even when no display numbers are
                    // visible and the menu is empty.
                    var muteGroupMenu = NavigateBuilder("Mute Group Masters");
                    { // Mute Group Masters
                        var displayToRegularMap = PathNumMapViewer.TheViewer.GetDisplayToRegular(AssignerRegularity.MuteGroupPathMaster);
                        foreach (var displayPath in PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(AssignerRegularity.MuteGroupPathMaster))
                        {
                            // The visible display number is mapped to the internal regular, which
                            // goes in extra; the label keeps the display number.
                            var mapped = displayToRegularMap[displayPath];
                            var menuItem = new SoftKeyFunctionMenuItem(displayName: "MG Master " + displayPath.ToString(), 
                                fnName: "MuteGroupingMasterSwitch", 
                                assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, 
                                regular: i, extra: mapped, functionLocation: AssignerFunctionLocation.MainPrirora, 
                                hideFromEzUi: false, shorthandName: null, logicalButtonLabel: pathLabel + ": MG" + displayPath.ToString());
                            muteGroupMenu.AddChild(new FunctionMenuListNode(menuItem));
                        }
                        cueRoot.AddChild(muteGroupMenu);
                    } // end of Mute Group Masters
                    if (Options.Options.HasTalkbackGroups)
                    { // Talkback Groups
                        var talkbackGroupMenu = NavigateBuilder("Talkback Groups");
                        // Falls back to "Group N" when the talkback group has no label. These keys
                        // are hidden from the EZ UI.
                        foreach (var tbKey in AssignerRegularityHelper.AllRegulars(AssignerRegularity.TalkbackGroup))
                        {
                            var tbLabel = PathLabelsMonitor.GetPathLabel(AssignerRegularity.TalkbackGroup, tbKey) ?? $"Group {tbKey}";
                            talkbackGroupMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(displayName: tbLabel + " IN", 
                                fnName: "Momentary.TalkbackGroupIn", 
                                assignerRegularity: AssignerRegularity.TalkbackGroup, 
                                regular: tbKey, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, 
                                hideFromEzUi: true, shorthandName: tbLabel, logicalButtonLabel: "TB IN")));
                        }
                        cueRoot.AddChild(talkbackGroupMenu);
                    } // end of Talkback Groups
                    // Tap tempo, save showfile, cue automation and IO recalibrate are offered only
                    // for the EventDestination menu type.
                    if (captionSet == PRIRORA.ViewModel.MenuLists.MenuListsManager.EventMenuType.EventDestination)
                    { // Tempo Group Navigation menu
                        var tempoLinkMenu = NavigateBuilder("Tempo Link");
                        // Min and Max are inclusive, so every effect rack gets a Tap Tempo key.
                        for (int rack = AssignerRegularityHelper.Min(AssignerRegularity.EffectRack); rack <= AssignerRegularityHelper.Max(AssignerRegularity.EffectRack); rack++)
                        {
                            var menuItem = new SoftKeyFunctionMenuItem(displayName: "Rack " + rack.ToString() + " Tap Tempo", 
                                fnName: "TempoDelay.TapTempo", 
                                assignerRegularity: AssignerRegularity.EffectRack, 
                                regular: rack, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, 
                                hideFromEzUi: false, shorthandName: pathLabel);
                            tempoLinkMenu.AddChild(new FunctionMenuListNode(menuItem));
                        }
                        cueRoot.AddChild(tempoLinkMenu);
                    } // end of Tempo Group Navigation menu
                    if (Options.Options.HasLoudnessMeters)
                    { // LoudnessMeters Global Controls Row
                        var loudnessMeterrowMenu = NavigateBuilder("Loudness Meters");
                        // Loudness keys use regular 0 rather than the loop instance, so every pass
                        // adds the same global keys.
                        foreach (var row in new[]
                            {
                                new MenuEntry<string, string>("Global Start", "LoudnessMeterGlobalStart"),
                                new MenuEntry<string, string>("Global Stop", "LoudnessMeterGlobalStop"),
                                new MenuEntry<string, string>("Global Reset", "LoudnessMeterGlobalReset")
                            })
                        {
                            loudnessMeterrowMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(displayName: row.DisplayName, 
                                fnName: row.FnName, 
                                assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, 
                                regular: 0, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, 
                                hideFromEzUi: false, shorthandName: "Loudness Meters")));
                        }
                        cueRoot.AddChild(loudnessMeterrowMenu);
                    } // end of LoudnessMeters Global Controls Row
                    { // Solo Setup
                        var soloMenu = NavigateBuilder("Solo Setup");
                        // Each row gives display name, function, regularity, regular and location.
                        // Additive AFL and PFL share one function and differ only by regularity
                        // and bus number.
                        foreach (var row in new[]
                            {
                                new AddressedMenuEntry<string, string, AssignerRegularity, int, AssignerFunctionLocation>("SIP", "SoloInPlaceEnable", AssignerRegularity.CommandCardDisplaySelectItem, 0, AssignerFunctionLocation.MainPrirora),
                                new AddressedMenuEntry<string, string, AssignerRegularity, int, AssignerFunctionLocation>("Additive AFL 1", "AdditiveSolo", AssignerRegularity.AflDigital, 1, AssignerFunctionLocation.MainPrirora),
                                new AddressedMenuEntry<string, string, AssignerRegularity, int, AssignerFunctionLocation>("Additive PFL 1", "AdditiveSolo", AssignerRegularity.PflDigital, 1, AssignerFunctionLocation.MainPrirora),
                                new AddressedMenuEntry<string, string, AssignerRegularity, int, AssignerFunctionLocation>("Additive AFL 2", "AdditiveSolo", AssignerRegularity.AflDigital, 2, AssignerFunctionLocation.MainPrirora),
                                new AddressedMenuEntry<string, string, AssignerRegularity, int, AssignerFunctionLocation>("Additive PFL 2", "AdditiveSolo", AssignerRegularity.PflDigital, 2, AssignerFunctionLocation.MainPrirora),
                                new AddressedMenuEntry<string, string, AssignerRegularity, int, AssignerFunctionLocation>("Backstop PFL Enable", "BackstopPflEnable", AssignerRegularity.CommandCardDisplaySelectItem, 0, AssignerFunctionLocation.MainPrirora)
                            })
                        {
                            soloMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(displayName: row.DisplayName, 
                                fnName: row.FnName, 
                                assignerRegularity: row.Regularity, 
                                regular: row.Regular, extra: 0, functionLocation: row.FunctionLocation, 
                                hideFromEzUi: false, shorthandName: "Solo Setup")));
                        }
                        cueRoot.AddChild(soloMenu);
                        if (Options.Options.HasSignalSwitchers)
                        {
                            cueRoot.AddChild(EventSignalSwitchersMenuBuilder.AttachDatabase(captionSet));
                        }
                        if (Options.Options.SupportsRedundantDsp || Options.Options.SupportsBackupAudioServer) // Redundancy Switching
                        {
                            cueRoot.AddChild(RedundancySwitchingMenuBuilder.AttachDatabase()); // Redundancy Switching
                        }
                        if (Options.Options.HasQuickLoadShowfiles) // Showfile Quickload buttons
                        {
                            var fpCualaFile = NavigateBuilder("Showfile Load");
                            // Quick-load slots count from 1; the slot number travels in extra, and
                            // regular stays 0.
                            for (int i2 = 1; i2 <= Constants.Sizes.NumQuickLoadShowfiles; i2++)
                            {
                                fpCualaFile.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(displayName: "QuickLoad " + i2.ToString(),
                                    fnName: "ShowfileQuickLoad", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem,
                                    regular: 0, extra: i2, functionLocation: AssignerFunctionLocation.MainPrirora,
                                    hideFromEzUi: false, shorthandName: "Showfile")));
                            }
                            cueRoot.AddChild(fpCualaFile);
                        } // Showfile Quickload buttons
                        if (captionSet == PRIRORA.ViewModel.MenuLists.MenuListsManager.EventMenuType.EventDestination)
                        {
                            var saveShowfileMenuItem = new SoftKeyFunctionMenuItem(displayName: "Save Showfile", 
                                fnName: "ProjectSave", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, 
                                regular: 0, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, 
                                hideFromEzUi: false, shorthandName: pathLabel);
                            cueRoot.AddChild(new FunctionMenuListNode(saveShowfileMenuItem));
                        }
                        if (captionSet == PRIRORA.ViewModel.MenuLists.MenuListsManager.EventMenuType.EventDestination)
                        { // Cue
                            // The loop instance i becomes the regular of every cue key in the
                            // Automation menu.
                            cueRoot.AddChild(FormatStub(captionSet, pathLabel, i));
                        } // end of Cue
                        if (captionSet == PRIRORA.ViewModel.MenuLists.MenuListsManager.EventMenuType.EventDestination)
                        { // Recalibrate
                            var fpCueMenu = NavigateBuilder("IO Functions");
                            fpCueMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(displayName: "Recalibrate All", 
                                fnName: "RecalibrateAllOwned", assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem, regular: 0, extra: 0, 
                                functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: null, logicalButtonLabel: "Recalibrate all owned Mic inputs")));
                            cueRoot.AddChild(fpCueMenu);
                        } // end of Recalibrate
                    } // end of Solo Setup
                    break;
                }
            }
        }
    }
}
