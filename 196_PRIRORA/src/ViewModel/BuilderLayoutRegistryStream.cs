/*
 * Builds and caches a "Console Functions" menu tree of soft-key function items, one tree per event
 * menu type. NavigateProcess is the public entry point. Under a lock it checks the cache and, on a
 * miss, has FindComponent build the tree, then returns the cached node. FindComponent adds
 * sub-menus gated by Options flags, and adds Tempo Link, Save Showfile and the Automation menu
 * from AttachStore only for EventDestination. Built nodes stay in the dictionary for the life of
 * the object, so a menu that is already built is not rebuilt when options change.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;
using System.Collections.Generic;
using static PRIRORA.ViewModel.MenuLists.MenuListsManager;

namespace ViewModel
{
    sealed class BuilderLayoutRegistryStream : DriveLayoutRegistryStream
    {
        /// <summary>
        /// Cache of built menus keyed by event menu type; entries are only ever added here, never
        /// removed or replaced.
        /// </summary>
        private readonly Dictionary<MenuListsManager.EventMenuType, MenuListNode> nextKeywords = new Dictionary<MenuListsManager.EventMenuType, MenuListNode>();
        /// <summary>
        /// Lock that makes the check, build and return in NavigateProcess one step, so two threads
        /// asking for the same type cannot both build a tree.
        /// </summary>
        private readonly object queryEnabled = new object();

        public BuilderLayoutRegistryStream()
        {
        }

        /// <summary>
        /// Returns the same node instance on every call for a given type; the first call for a type
        /// does the full build while holding the lock.
        /// </summary>
        public MenuListNode NavigateProcess(MenuListsManager.EventMenuType originalFalse)
        {
            lock (queryEnabled)
            {
                if (!nextKeywords.ContainsKey(originalFalse))
                {
                    FindComponent(originalFalse);
                }

                return nextKeywords[originalFalse];
            }
        }

        /// <summary>
        /// Builds the "Automation" sub-menu of seven cue-navigator keys. Each uses the
        /// console-global regularity with the caller's index as regular, location Up and focusNow
        /// as its context string; only the display name and function name differ between them.
        /// </summary>
        private MenuListNode AttachStore(MenuListsManager.EventMenuType segment, string focusNow, int subexpNum)
        {
            MenuListNode setOutput = HideVector("Automation");
            SoftKeyFunctionMenuItem fireNextCue = new SoftKeyFunctionMenuItem("Fire Next", "Cue Navigator Fire Next", AssignerRegularity.ClientPaneGlobal, subexpNum, 0, AssignerFunctionLocation.Up, false, focusNow);
            setOutput.AddChild(new FunctionMenuListNode(fireNextCue));
            SoftKeyFunctionMenuItem firePrevCue = new SoftKeyFunctionMenuItem("Fire Prev", "Cue Navigator Fire Prev", AssignerRegularity.ClientPaneGlobal, subexpNum, 0, AssignerFunctionLocation.Up, false, focusNow);
            setOutput.AddChild(new FunctionMenuListNode(firePrevCue));
            // The key is shown as "Save Scene" but is bound to the cue navigator store function.
            SoftKeyFunctionMenuItem editCue = new SoftKeyFunctionMenuItem("Save Scene", "Cue Navigator Store", AssignerRegularity.ClientPaneGlobal, subexpNum, 0, AssignerFunctionLocation.Up, false, focusNow);
            setOutput.AddChild(new FunctionMenuListNode(editCue));
            SoftKeyFunctionMenuItem inputCuingEnable = new SoftKeyFunctionMenuItem("Arm All Input Actions", "Cue Navigator EnableAllInputs", AssignerRegularity.ClientPaneGlobal, subexpNum, 0, AssignerFunctionLocation.Up, false, focusNow);
            setOutput.AddChild(new FunctionMenuListNode(inputCuingEnable));
            SoftKeyFunctionMenuItem inputCuingDisable = new SoftKeyFunctionMenuItem("Disarm All Input Actions", "Cue Navigator DisableAllInputs", AssignerRegularity.ClientPaneGlobal, subexpNum, 0, AssignerFunctionLocation.Up, false, focusNow);
            setOutput.AddChild(new FunctionMenuListNode(inputCuingDisable));
            SoftKeyFunctionMenuItem outputCuingEnable = new SoftKeyFunctionMenuItem("Arm All Output Actions", "Cue Navigator EnableAllOutputs", AssignerRegularity.ClientPaneGlobal, subexpNum, 0, AssignerFunctionLocation.Up, false, focusNow);
            setOutput.AddChild(new FunctionMenuListNode(outputCuingEnable));
            SoftKeyFunctionMenuItem outputCuingDisable = new SoftKeyFunctionMenuItem("Disarm All Output Actions", "Cue Navigator DisableAllOutputs", AssignerRegularity.ClientPaneGlobal, subexpNum, 0, AssignerFunctionLocation.Up, false, focusNow);
            setOutput.AddChild(new FunctionMenuListNode(outputCuingDisable));

            return setOutput;
        }

        /// <summary>
        /// Fills the cache entry for one menu type. The node is stored in the dictionary before any
        /// children are added, so the cached instance is the one that ends up populated. Children
        /// are appended in the order of the blocks below.
        /// </summary>
        private void FindComponent(MenuListsManager.EventMenuType isDiagnosticDowngrade)
        {
            if (!nextKeywords.ContainsKey(isDiagnosticDowngrade))
            {
                MenuListNode evaluationData = HideVector("Console Functions");
                nextKeywords[isDiagnosticDowngrade] = evaluationData;

                // The loop stops after the first console-global path, so the menus are added to
                // the node only once.
                foreach (int index in AssignerRegularityHelper.AllRegulars(AssignerRegularity.ClientPaneGlobal))
                {
                    // ctx prefixes the context strings below, giving for example "Console:
                    // Rehearse" and "Console: MG3".
                    string ctx = "Console";

                    if (Options.Options.HasPerRecorderRehearseMode)
                    {
                        SoftKeyFunctionMenuItem rehearseMode = new SoftKeyFunctionMenuItem("Rehearse Mode", "GlobalRehearseMode", AssignerRegularity.ClientPaneGlobal, index, 0, AssignerFunctionLocation.Up, false, null, null, ctx + ": Rehearse");
                        evaluationData.AddChild(new FunctionMenuListNode(rehearseMode));
                    }

                    if (Options.Options.HasGlobalRecordReturnInSwitching)
                    {
                        MenuListNode accumulateMenu = HideVector("Rehearse Mode");
                        // Five rehearse switches, one global and four groups, share index and
                        // location; each pair supplies the shown label and the function name.
                        foreach (var next in new[]
                        {
                            new PaneStreamRegistryStream<string, string>("Global Reh Enabled",  "RehearseMode"),
                            new PaneStreamRegistryStream<string, string>("Reh Group 1 Enabled", "Group1RehearseMode"),
                            new PaneStreamRegistryStream<string, string>("Reh Group 2 Enabled", "Group2RehearseMode"),
                            new PaneStreamRegistryStream<string, string>("Reh Group 3 Enabled", "Group3RehearseMode"),
                            new PaneStreamRegistryStream<string, string>("Reh Group 4 Enabled", "Group4RehearseMode"),
                        })
                        {
                            accumulateMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(next.DisplayName, next.FnName, AssignerRegularity.ClientPaneGlobal, index, 0, AssignerFunctionLocation.Up, false, ctx)));
                        }

                        evaluationData.AddChild(accumulateMenu);
                    }

                    if (Options.Options.HasProductionAutomation)
                    {
                        SoftKeyFunctionMenuItem autoMode = new SoftKeyFunctionMenuItem("Production Auto Enable", "ProductionAutomationEnable", AssignerRegularity.ClientPaneGlobal, index, 0, AssignerFunctionLocation.Up, false, ctx);
                        evaluationData.AddChild(new FunctionMenuListNode(autoMode));
                    }

                    MenuListNode adviseSelect = HideVector("Mute Group Masters");
                    // Maps visible mute-group display numbers to regulars; every number returned
                    // by GetVisibleDisplayNumbers must be a key here, or the indexer throws
                    // KeyNotFoundException.
                    Dictionary<int, int> classificationTable = PathNumMapViewer.TheViewer.GetDisplayToRegular(AssignerRegularity.MuteGroupMaster);
                    foreach (int grpDisplay in PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(AssignerRegularity.MuteGroupMaster))
                    {
                        int grpReg = classificationTable[grpDisplay];
                        // The display number drives the label and context, and the regular goes in
                        // as the second number, so display group 3 reads "MG Master 3" and
                        // "Console: MG3" whatever its regular is.
                        SoftKeyFunctionMenuItem currentSubexpr = new SoftKeyFunctionMenuItem("MG Master " + grpDisplay, "MuteGroupingMasterSwitch", AssignerRegularity.ClientPaneGlobal, index, grpReg, AssignerFunctionLocation.Up, false, null, null, ctx + ": MG" + grpDisplay);
                        adviseSelect.AddChild(new FunctionMenuListNode(currentSubexpr));
                    }

                    evaluationData.AddChild(adviseSelect);

                    if (Options.Options.HasTalkbackGroups)
                    {
                        MenuListNode statsAccessibility = HideVector("Talkback Groups");
                        foreach (int reg in AssignerRegularityHelper.AllRegulars(AssignerRegularity.TalkBackGroup))
                        {
                            // Falls back to "Group {reg}" when no path label is set, so regular 2
                            // gives "Group 2 IN".
                            var pattern = PathLabelsMonitor.GetPathLabel(AssignerRegularity.TalkBackGroup, reg) ?? $"Group {reg}";
                            // Unlike the other keys these are bound to the talkback-group
                            // regularity itself and pass true where the others pass false.
                            statsAccessibility.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(pattern + " IN", "Momentary.TalkbackGroupIn", AssignerRegularity.TalkBackGroup, reg, 0, AssignerFunctionLocation.Up, true, pattern, null, "TB IN")));
                        }

                        evaluationData.AddChild(statsAccessibility);
                    }

                    // Tempo Link is built only for EventDestination menus, with one tap-tempo key
                    // per tempo rack from Min to Max inclusive.
                    if (isDiagnosticDowngrade == MenuListsManager.EventMenuType.EventDestination)
                    {
                        MenuListNode assignable = HideVector("Tempo Link");
                        for (int rack = AssignerRegularityHelper.Min(AssignerRegularity.TempoRack); rack <= AssignerRegularityHelper.Max(AssignerRegularity.TempoRack); ++rack)
                        {
                            SoftKeyFunctionMenuItem tapTempo = new SoftKeyFunctionMenuItem("Rack " + rack + " Tap Tempo", "TempoDelay.TapTempo", AssignerRegularity.TempoRack, rack, 0, AssignerFunctionLocation.Up, false, ctx);
                            assignable.AddChild(new FunctionMenuListNode(tapTempo));
                        }

                        evaluationData.AddChild(assignable);
                    }

                    if (Options.Options.HasLoudnessMeters)
                    {
                        MenuListNode layout = HideVector("Loudness Meters");
                        foreach (var instance in new[]
                        {
                            new PaneStreamRegistryStream<string, string>("Global Start", "LoudnessMeterGlobalStart"),
                            new PaneStreamRegistryStream<string, string>("Global Stop",  "LoudnessMeterGlobalStop"),
                            new PaneStreamRegistryStream<string, string>("Global Reset", "LoudnessMeterGlobalReset"),
                        })
                        {
                            // Loudness keys pass 0 as the regular instead of the loop index.
                            layout.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(instance.DisplayName, instance.FnName, AssignerRegularity.ClientPaneGlobal, 0, 0, AssignerFunctionLocation.Up, false, "Loudness Meters")));
                        }

                        evaluationData.AddChild(layout);
                    }

                    MenuListNode physicalSetup = HideVector("Solo Setup");
                    // Each entry carries its own regularity and regular, so the one function name
                    // AdditiveSolo yields four distinct keys: AFL entries on the tracking
                    // regularity and PFL entries on the record regularity, each with regular 1 or
                    // 2.
                    foreach (var titleForcing in new[]
                    {
                        new ReferenceTreeRegistryStream<string, string, AssignerRegularity, int, AssignerFunctionLocation>( "SIP", "SoloInPlaceEnable", AssignerRegularity.ClientPaneGlobal, 0, AssignerFunctionLocation.Up ),
                        new ReferenceTreeRegistryStream<string, string, AssignerRegularity, int, AssignerFunctionLocation>( "Additive AFL 1", "AdditiveSolo", AssignerRegularity.TrackingAssigner, 1, AssignerFunctionLocation.Up ),
                        new ReferenceTreeRegistryStream<string, string, AssignerRegularity, int, AssignerFunctionLocation>( "Additive PFL 1", "AdditiveSolo", AssignerRegularity.RecordAssigner, 1, AssignerFunctionLocation.Up ),
                        new ReferenceTreeRegistryStream<string, string, AssignerRegularity, int, AssignerFunctionLocation>( "Additive AFL 2", "AdditiveSolo", AssignerRegularity.TrackingAssigner, 2, AssignerFunctionLocation.Up ),
                        new ReferenceTreeRegistryStream<string, string, AssignerRegularity, int, AssignerFunctionLocation>( "Additive PFL 2", "AdditiveSolo", AssignerRegularity.RecordAssigner, 2, AssignerFunctionLocation.Up ),
                        new ReferenceTreeRegistryStream<string, string, AssignerRegularity, int, AssignerFunctionLocation>( "Backstop PFL Enable", "BackstopPflEnable", AssignerRegularity.ClientPaneGlobal, 0, AssignerFunctionLocation.Up )
                    })
                    {
                        physicalSetup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(titleForcing.DisplayName, titleForcing.FnName, titleForcing.Regularity, titleForcing.Regular, 0, titleForcing.FunctionLocation, false, "Solo Setup")));
                    }

                    evaluationData.AddChild(physicalSetup);

                    if (Options.Options.HasSignalSwitchers)
                    {
                        // The signal switcher sub-menu comes from a separate builder, which
                        // receives the menu type.
                        evaluationData.AddChild(PluginRegistryStream.DeployForm(isDiagnosticDowngrade));
                    }

                    // A single redundancy sub-menu is added when either option is set.
                    if (Options.Options.SupportsRedundantDsp || Options.Options.SupportsBackupAudioServer)
                    {
                        evaluationData.AddChild(OptionsEventArgsRegistryStream.DeployForm());
                    }

                    if (Options.Options.HasQuickLoadShowfiles)
                    {
                        MenuListNode toJsonFile = HideVector("Showfile Load");
                        // QuickLoad slots run from 1 to NumQuickLoadShowfiles; the slot number
                        // goes in the second number position, with regular 0.
                        for (int fileIndex = 1; fileIndex <= PRIRORA.NetworkTypes.Constants.Sizes.NumQuickLoadShowfiles; ++fileIndex)
                        {
                            toJsonFile.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("QuickLoad " + fileIndex, "ShowfileQuickLoad", AssignerRegularity.ClientPaneGlobal, 0, fileIndex, AssignerFunctionLocation.Up, false, "Showfile")));
                        }

                        evaluationData.AddChild(toJsonFile);
                    }

                    // Save Showfile and, after it, the Automation sub-menu are added only for
                    // EventDestination.
                    if (isDiagnosticDowngrade == MenuListsManager.EventMenuType.EventDestination)
                    {
                        SoftKeyFunctionMenuItem save = new SoftKeyFunctionMenuItem("Save Showfile", "ProjectSave", AssignerRegularity.ClientPaneGlobal, 0, 0, AssignerFunctionLocation.Up, false, ctx);
                        evaluationData.AddChild(new FunctionMenuListNode(save));
                    }

                    if (isDiagnosticDowngrade == MenuListsManager.EventMenuType.EventDestination)
                    {
                        // Passes the loop index, which is the first console-global regular, as the
                        // cue keys' regular.
                        evaluationData.AddChild(AttachStore(isDiagnosticDowngrade, ctx, index));
                    }
                    break;
                }
            }
        }
    }
}
