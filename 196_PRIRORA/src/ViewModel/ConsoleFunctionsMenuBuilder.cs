using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using FunctionId = PRIRORA.NetworkTypes.FunctionId;

namespace ViewModel
{
    internal class ConsoleFunctionsMenuBuilder : MenuBuilderBase
    {
        public const int sessionHandle = 12;

        private MenuListNode rootLog;
        private readonly object namesToken = new object();
        /// <summary>
        /// Stored as FunctionIds so that name, regularity, regular and index stay together for the
        /// builders below.
        /// </summary>
        private readonly FunctionId namesPosition = new FunctionId("SurfaceLockSwitch", AssignerRegularity.Surface, 0, 0);
        private readonly FunctionId idCollection = new FunctionId("ShowfileSaveSwitch", AssignerRegularity.Miscellaneous, 0, 0);
        private readonly FunctionId fontPosition = new FunctionId("QueryManager.ClearQuery", AssignerRegularity.Surface, 0, 0);

        /// <summary>
        /// Talkback group labels are only watched when the console has talkback groups. OpenAction
        /// reads those labels when it names the talkback entries.
        /// </summary>
        public void CheckTemplate()
        {
            if(Options.Options.HasTalkbackGroups)
            {
                PathLabelsMonitor.MonitorRegularities(new [] { AssignerRegularity.TalkbackGroup });
            }
        }

        /// <summary>
        /// Builds the whole "Console Functions" tree on each call. Branches guarded by Options
        /// flags are left out entirely when the console lacks that feature.
        /// </summary>
        internal MenuListNode OpenAction()
        {
            MenuListNode functions = NavigateBuilder("Console Functions");

            // Solo
            {
                MenuListNode solo = NavigateBuilder("Solo Setup");
                solo.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("SIP", "SoloInPlaceEnable", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
                solo.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Additive AFL 1", "AdditiveSolo", AssignerRegularity.AfDesignation, 1, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
                solo.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Additive PFL 1", "AdditiveSolo", AssignerRegularity.PreDesignation, 1, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
                solo.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Additive AFL 2", "AdditiveSolo", AssignerRegularity.AfDesignation, 2, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
                solo.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Additive PFL 2", "AdditiveSolo", AssignerRegularity.PreDesignation, 2, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
                solo.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Backstop PFL Enable", "BackstopPflEnable", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
                solo.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Tile PFL Switch Disable", "DisableTilePflSwitch", AssignerRegularity.Surface, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));

                functions.AddChild(solo);
            }

            MenuListNode tiles = NavigateBuilder("Tile Setup");
            tiles.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Screen Follow Select", "ScreenFollowSelectMode", AssignerRegularity.Surface, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            tiles.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Link Channel Control Tile", "FocusLockMode", AssignerRegularity.Surface, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            tiles.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Query To Focus Fader", "ShowQueryOnFocusFader", AssignerRegularity.Surface, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            functions.AddChild(tiles);

            // KVM
            if(Options.Options.HasKvmCard)
            {
                MenuListNode kvmChannelView = NavigateBuilder("Channel View Options");
                kvmChannelView.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Anchor Channel View", "AnchorChannelViewFunction", AssignerRegularity.Surface, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
                functions.AddChild(kvmChannelView);
            }

            MenuListNode follow = NavigateBuilder("Follow Setup");
            follow.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Follow Mode On/Off", "SwitchFollowingActive", AssignerRegularity.Surface, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            functions.AddChild(follow);

            MenuListNode external = NavigateBuilder("External Screen");
            // Live-family consoles use the function names without the "Screen" suffix, and the
            // other consoles use the names with it. The labels shown to the user are the same
            // either way.
            external.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Overview", Options.Options.IsLiveFamily ? "SelectOverview" : "SelectOverviewScreen", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            external.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Automation", Options.Options.IsLiveFamily ? "SelectAutomation" : "SelectAutomationScreen", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            external.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Effects", Options.Options.IsLiveFamily ? "SelectEffects" : "SelectEffectsScreen", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            external.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Setup", Options.Options.IsLiveFamily ? "SelectSetup" : "SelectSetupScreen", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            functions.AddChild(external);

            // Vector
            functions.AddChild(RehearseModeMenuBuilder.OpenVector());
            functions.AddChild(CopyAssembly());

            // Effects
            MenuListNode effects = NavigateBuilder("Effects");

            MenuListNode tempo = NavigateBuilder("Tempo Link");
            // One tap-tempo entry per rack, from Min to Max inclusive. Each entry is keyed by the
            // rack number as the regular.
            for(int i = AssignerRegularity.TempoDelay.Min(); i <= AssignerRegularity.TempoDelay.Max(); ++i)
            {
                tempo.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rack " + i + " Tap Tempo", "TapTempoFunction.TempoDelay", AssignerRegularity.TempoDelay, i, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            }
            effects.AddChild(tempo);

            if(Options.Options.HasLoudnessMeters)
            {
                MenuListNode loudness = NavigateBuilder("Loudness Meters");

                var pairs = new[]
                {
                    new KeyValuePair<string, string>("Global Start", "LoudnessMeterGlobalStart"),
                    new KeyValuePair<string, string>("Global Stop", "LoudnessMeterGlobalStop"),
                    new KeyValuePair<string, string>("Global Reset", "LoudnessMeterGlobalReset.PressHold"),
                };

                // All three loudness actions share the "Loudness Meters" caption and live in
                // console options, not in the showfile.
                foreach(KeyValuePair<string, string> pair in pairs)
                {
                    loudness.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(pair.Key, pair.Value, AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, "Loudness Meters", null, null)));
                }
                effects.AddChild(loudness);
            }

            functions.AddChild(effects);

            // Automation
            MenuListNode automation = NavigateBuilder("Automation");
            functions.AddChild(automation);

            // Stays null until InsertAddin has run at least once. In that case the Automation menu
            // holds only the navigator keys, with no "Fire Scene" branch.
            if(rootLog != null)
            {
                automation.AddChild(rootLog);
            }

            automation.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Up", "Cue Navigator Up", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
            automation.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Down", "Cue Navigator Down", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
            automation.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Go", "Cue Navigator Fire", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
            automation.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("New", "Cue Navigator New", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
            automation.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Store", "Cue Navigator Store", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
            automation.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Undo", "Cue Navigator Undo Fire", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));

            // Showfile
            MenuListNode showfile = NavigateBuilder("Showfile");
            functions.AddChild(showfile);

            showfile.AddChild(UncheckPane());
            showfile.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Save As", "ShowfileSaveAs", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));

            // Channel name option
            if(Options.Options.HasChannelNameOptionSetting)
            {
                MenuListNode chanName = NavigateBuilder("Channel Name");
                functions.AddChild(chanName);

                // Follows the helper's priority order, so the menu order matches it. Unknown has
                // no setting function, so it is skipped.
                foreach(ChannelNameOption nameOption in ChannelNameOptionHelper.PriorityOrder)
                {
                    if(nameOption != ChannelNameOption.Unknown)
                    {
                        chanName.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(ChannelNameOptionHelper.GetSoftKeyFunctionMenuItemName(nameOption), ChannelNameOptionHelper.GetSettingFunctionName(nameOption), AssignerRegularity.Surface, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, nameOption.ToDescription(), null)));
                    }
                }
            }

            // Mute Safe
            if(Options.Options.HasMuteSafe)
            {
                functions.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Auto Mute Safe", "AutoMuteSafe", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
                functions.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Temporary Auto Mute Safe", "TempAutoMuteSafe", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, null)));
            }

            functions.AddChild(AddPath());

            if(Options.Options.HasSignalSwitchers)
            {
                functions.AddChild(SignalSwitchersMenuBuilder.AttachDatabase());
            }

            if((Options.Options.SupportsRedundantDsp || Options.Options.SupportsBackupAudioServer))
            {
                functions.AddChild(RedundancyTakeoverMenuBuilder.AttachDatabase());
            }

            if(Options.Options.HasTalkbackGroups)
            {
                MenuListNode talkback = NavigateBuilder("Talkback Groups");

                // A group without a label falls back to "Group N". The label is read once, when
                // the menu is built, so a later rename shows only after a rebuild.
                foreach(int group in AssignerRegularity.TalkbackGroup.AllRegulars())
                {
                    string name = PathLabelsMonitor.GetPathLabel(AssignerRegularity.TalkbackGroup, group) ?? $"Group {group}";

                    // Talkback IN is momentary, like the press-and-hold style function name, and
                    // the group name is passed as the caption.
                    talkback.AddChild(
                        new FunctionMenuListNode(
                            new SoftKeyFunctionMenuItem(
                                name + " IN", 
                                "Momentary.TalkbackGroupIn", 
                                AssignerRegularity.TalkbackGroup, 
                                group, 
                                0, 
                                AssignerFunctionLocation.ConsoleOptionsControlSettings, 
                                true, 
                                name, 
                                null, 
                                "TB IN")));
                }

                functions.AddChild(talkback);
            }

            // Misc
            if(Options.Options.HasAutomationRecallProtectMode)
            {
                functions.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel View Edit Safe Mode", "AutomationRecallProtectMode", AssignerRegularity.Surface, 0, 0, AssignerFunctionLocation.Showfile, false, null, null, null)));
            }

            {
                MenuListNode gpio = NavigateBuilder("IO Functions");
                // Press-hold guards against a single tap recalibrating every owned mic input.
                gpio.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Recalibrate All", "RecalibrateAllOwned.PressHold", AssignerRegularity.Miscellaneous, 0, 0, AssignerFunctionLocation.ConsoleOptionsControlSettings, false, null, null, "Recalibrate all owned Mic inputs")));
                functions.AddChild(gpio);
            }

            return functions;
        }

        /// <summary>
        /// The next three builders share their FunctionId with a readonly field, so each function
        /// name lives in one place.
        /// </summary>
        private MenuListNode CopyAssembly()
        {
            return new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Surface Lock", namesPosition.Name, namesPosition.Regularity, namesPosition.Regular, namesPosition.Index, AssignerFunctionLocation.Showfile, false, null, null, null));
        }

        private MenuListNode AddPath()
        {
            return new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Clear Query", fontPosition.Name, fontPosition.Regularity, fontPosition.Regular, fontPosition.Index, AssignerFunctionLocation.Showfile, false, null, null, null));
        }

        private MenuListNode UncheckPane()
        {
            return new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Save", idCollection.Name, idCollection.Regularity, idCollection.Regular, idCollection.Index, AssignerFunctionLocation.Showfile, false, null, null, null));
        }

        public void InsertAddin(CueNavigatorValueEventArgs captionSet)
        {
            lock(namesToken)
            {
                // Builds a new "Fire Scene" branch each time instead of adding to the old one, so
                // cues from a previous list never linger. The lock keeps this write from
                // interleaving with another call to InsertAddin.
                rootLog = NavigateBuilder("Fire Scene");

                // Cues are grouped into pages of sessionHandle (12). With 30 cues the pages are
                // "1-12", "13-24" and "25-36". The last page holds only cues 25 to 30, because the
                // label uses endIdx rather than stop.
                for(int i = 0; i < captionSet.CueList.Count; i += sessionHandle)
                {
                    int endIdx = i + sessionHandle;
                    int start = i + 1;
                    // stop clamps the last page to the list length, so cue j - 1 never runs past
                    // the end. An empty cue list makes no pages and leaves "Fire Scene" with no
                    // children.
                    int stop = captionSet.CueList.Count > endIdx ? endIdx : captionSet.CueList.Count;

                    MenuListNode thisLog = NavigateBuilder(start + "-" + endIdx);

                    for(int j = start; j <= stop; ++j)
                    {
                        string sceneName = captionSet.CueList[j - 1].SceneName;
                        // Labels are 1-based ("3:Intro"), while the list index is j - 1. The item
                        // is keyed by the cue's RoutingId, not by its position.
                        string sceneFullName = j + ":" + sceneName;
                        thisLog.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(sceneFullName, "FireScene", AssignerRegularity.CueList, captionSet.CueList[j - 1].RoutingId, 0, AssignerFunctionLocation.Showfile, false, sceneName, null, null)));
                    }

                    rootLog.AddChild(thisLog);
                }
            }
        }
    }
}
