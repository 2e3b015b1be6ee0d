using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    /// <summary>
    /// Builds the automation menu tree once per event menu type and keeps it for reuse, so every
    /// caller asking for the same type gets the same node instance.
    /// </summary>
    internal sealed class EventDynamicAutomationMenuBuilder : MenuBuilderBase
    {
        /// <summary>
        /// Cache of built trees keyed by menu type. It is a plain Dictionary, so every read and
        /// write must happen under rootLock.
        /// </summary>
        private readonly Dictionary<MenuListsManager.EventMenuType, MenuListNode> rootNode
            = new Dictionary<MenuListsManager.EventMenuType, MenuListNode>();
        private readonly object rootLock = new object();

        public EventDynamicAutomationMenuBuilder() : base() { }

        public MenuListNode CheckPane(MenuListsManager.EventMenuType captionSet)
        {
            MenuListNode result;
            // The lookup, build and store all happen inside one lock, so two threads asking for
            // the same type never build two trees and never see a half-filled dictionary.
            lock (rootLock)
            {
                if (!rootNode.TryGetValue(captionSet, out result))
                {
                    result = BuildMenu(captionSet);
                    rootNode[captionSet] = result;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new tree with two branches, "Global commands" and "Modes". Only
        /// EventDestination adds the mix-pass commands such as New Mix, Store Mix and Revert.
        /// </summary>
        private MenuListNode BuildMenu(MenuListsManager.EventMenuType menuType)
        {
            MenuListNode root = NavigateBuilder("Dynamic Automation");
            // Passed as the group argument to the global commands. The Modes items instead get
            // null there and carry it inside their peek text.
            const string subPath = "Automation";

            {
                MenuListNode automation = NavigateBuilder("Global commands");
                var editAutomationGroup = new SoftKeyFunctionMenuItem("Auto Enable",
                    "AutomationEnable",
                    AssignerRegularity.ActiveRegular5,
                    0, 0,
                    AssignerFunctionLocation.Event,
                    false,
                    subPath);
                automation.AddChild(new FunctionMenuListNode(editAutomationGroup));
                
                var autoGlideCommand = new SoftKeyFunctionMenuItem("Autoglide",
                    "AutoglideEnabled",
                    AssignerRegularity.ActiveRegular5,
                    0, 0,
                    AssignerFunctionLocation.Event,
                    false,
                    subPath);
                automation.AddChild(new FunctionMenuListNode(autoGlideCommand));
                
                // The mix-pass commands are offered only in the EventDestination menu. Every other
                // menu type gets just Auto Enable, Autoglide and Write on Touch.
                if (menuType == MenuListsManager.EventMenuType.EventDestination)
                {
                    var newMixCommand = new SoftKeyFunctionMenuItem("New Mix",
                        "AutomationNewMix",
                        AssignerRegularity.ActiveRegular5,
                        0, 0,
                        AssignerFunctionLocation.Event,
                        false,
                        subPath);
                    automation.AddChild(new FunctionMenuListNode(newMixCommand));
                    
                    var prepass = new SoftKeyFunctionMenuItem("All Replay",
                        "AllReplay",
                        AssignerRegularity.ActiveRegular5,
                        0, 0,
                        AssignerFunctionLocation.Event,
                        false,
                        subPath);
                    automation.AddChild(new FunctionMenuListNode(prepass));
                    
                    var mixRecord = new SoftKeyFunctionMenuItem("Store Mix",
                        "StoreMix",
                        AssignerRegularity.ActiveRegular5,
                        0, 0,
                        AssignerFunctionLocation.Event,
                        false,
                        subPath);
                    automation.AddChild(new FunctionMenuListNode(mixRecord));
                    
                    var startCommand = new SoftKeyFunctionMenuItem("Set Section Start",
                        "SetSectionStart",
                        AssignerRegularity.ActiveRegular5,
                        0, 0,
                        AssignerFunctionLocation.Event,
                        false,
                        subPath);
                    automation.AddChild(new FunctionMenuListNode(startCommand));
                    
                    var eraseStart = new SoftKeyFunctionMenuItem("Clear Section Start",
                        "ClearSectionStart",
                        AssignerRegularity.ActiveRegular5,
                        0, 0,
                        AssignerFunctionLocation.Event,
                        false,
                        subPath);
                    automation.AddChild(new FunctionMenuListNode(eraseStart));
                    
                    var ceaseWritingCommand = new SoftKeyFunctionMenuItem("Discard",
                        "Discard",
                        AssignerRegularity.ActiveRegular5,
                        0, 0,
                        AssignerFunctionLocation.Event,
                        false,
                        subPath);
                    automation.AddChild(new FunctionMenuListNode(ceaseWritingCommand));
                    
                    var revertCommand = new SoftKeyFunctionMenuItem("Revert",
                        "LoadRevertMixPass",
                        AssignerRegularity.ActiveRegular5,
                        0, 0,
                        AssignerFunctionLocation.Event,
                        false,
                        subPath);
                    automation.AddChild(new FunctionMenuListNode(revertCommand));
                }
                // Added after the conditional block, so Write on Touch is always the last global
                // command whichever menu type is built.
                var manualWrite = new SoftKeyFunctionMenuItem("Write on Touch",
                    "WriteOnTouch",
                    AssignerRegularity.ActiveRegular5,
                    0, 0,
                    AssignerFunctionLocation.Event,
                    false,
                    subPath);
                automation.AddChild(new FunctionMenuListNode(manualWrite));

                root.AddChild(automation);
            }
            {
                MenuListNode modes = NavigateBuilder("Modes");
                // The order of this array is the order the block submenus appear in the Modes
                // branch.
                var autoBlocks = new[]
                {
                    AutoBlock.Mix,
                    AutoBlock.Monitor,
                    AutoBlock.Gain,
                    AutoBlock.Pan,
                    AutoBlock.BusSends,
                    AutoBlock.Eq,
                    AutoBlock.Dynamics,
                    AutoBlock.FaderFlip,
                };

                // The Snap/Rollback entry is added separately after these six modes, so each block
                // ends up with seven items.
                var automationModes = new[]
                {
                    AutomationMode.Read,
                    AutomationMode.Write,
                    AutomationMode.Touch,
                    AutomationMode.Latch,
                    AutomationMode.Trim,
                    AutomationMode.SnapReadback
                };


                foreach (var autoBlock in autoBlocks)
                {
                    string autoName = autoBlock.ToDescription();
                    MenuListNode block = NavigateBuilder(autoName);
                    // Display prefix for each item. For Pan with Touch it gives "Automation: " +
                    // Pan's description + " " + Touch's description.
                    string peek = subPath + ": " + autoName + " ";
                    foreach (var autoMode in automationModes)
                    {
                        // The function id uses the enum member names, not their descriptions, for
                        // example "AutomationModePan.Touch". A renamed enum member changes the id
                        // even if its description stays the same.
                        var menuItem = new SoftKeyFunctionMenuItem(autoMode.ToDescription(),
                            "AutomationMode" + autoBlock.ToString() + "." + autoMode.ToString(),
                            AssignerRegularity.ActiveRegular5,
                            0, 0,
                            AssignerFunctionLocation.Event,
                            false,
                            null, null,
                            peek + autoMode.ToDescription());
                        block.AddChild(new FunctionMenuListNode(menuItem));
                    }
                    {
                        // Snap/Rollback has no AutomationMode member, so its id and label are
                        // built from a literal in the same "AutomationMode<block>.<mode>" form.
                        var menuItem = new SoftKeyFunctionMenuItem("Snap/Rollback",
                            "AutomationMode" + autoBlock.ToString() + ".Snap/Rollback",
                            AssignerRegularity.ActiveRegular5,
                            0, 0,
                            AssignerFunctionLocation.Event,
                            false,
                            null,null, 
                            peek + "Snap/Rollback");
                        block.AddChild(new FunctionMenuListNode(menuItem));
                    }
                    modes.AddChild(block);
                }
                root.AddChild(modes);
            }

            return root;
        }
    }
}
