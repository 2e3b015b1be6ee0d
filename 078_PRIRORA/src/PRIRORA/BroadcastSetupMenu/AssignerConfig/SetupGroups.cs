/*
 * Describes the setup menu to the assigner as two parallel trees, one of control names and one of
 * function names, each made of nested groups that carry a regularity. The two GroupBuilder
 * overrides each hand off to one private method. Each of those methods creates a NonRegular root
 * group and appends entries section by section in the same order, so a section in one tree lines
 * up with the same section in the other. Option flags from Options.Options decide some entries
 * while building. The machine rank reported by NetworkGroupManager at that moment decides where
 * the console name function is placed.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using Options;

namespace PRIRORA.BroadcastSetupMenu.AssignerConfig
{
    /// <summary>
    /// Setup menu builder that fills both the control tree and the function tree for the settings
    /// on the setup pages. Apart from the clock group identifiers it holds no fields. Each build
    /// call constructs its groups anew from constants, option flags and regularity counts.
    /// </summary>
    internal class SetupGroups : GroupBuilder
    {
        #region Constants

        /// <summary>
        /// Regularity shared by the per-DAW protocol control group and the per-DAW protocol
        /// function group. Both sides iterate the same regulars from
        /// AssignerRegularityHelper.AllRegulars, so each side ends up with one entry per DAW.
        /// </summary>
        private const AssignerRegularity PerControlledDawRegularity = AssignerRegularity.Daw;
        /// <summary>
        /// Regularity shared by the per-port DAW assignment groups on both sides. Each PortSetup
        /// regular gets one control and one function slot, whatever the DAW control option says.
        /// </summary>
        private const AssignerRegularity PerDawControlMidiPortRegularity = AssignerRegularity.PortSetup;

        private const string SystemClockFunctionGroupName = "SystemClockFunctionGroup";
        private const string MainDspFunctionGroupName = "MainDspSystemClockFunctionGroup";
        private const string BackupDspFunctionGroupName = "BackupDspSystemClockFunctionGroup";

        /// <summary>
        /// Swap point name passed when the main DSP achieved-clock function group is attached
        /// inside the system clock function group.
        /// </summary>
        private const string ActiveDspSwapPoint = "ActiveDspSwapPoint";

        #endregion

        #region Private Fields
        /// <summary>
        /// Identifier of the NonRegular system clock control group. It is handed to the
        /// ControlGroup constructor, so the group takes its name and regularity from this one
        /// value.
        /// </summary>
        private readonly ControlGroupId m_systemClockControlGroupId = new ControlGroupId("SystemClockControlGroup", AssignerRegularity.NonRegular);
        /// <summary>
        /// Identifiers for the clock function groups: the system clock settings group, and the main
        /// DSP achieved-clock group that is nested inside it when functions are built.
        /// </summary>
        private readonly FunctionGroupId m_systemClockFunctionGroupId = new FunctionGroupId("SystemClockFunctionGroup");
        private readonly FunctionGroupId m_mainDspSystemClockFunctionGroupId = new FunctionGroupId("MainDspSystemClockFunctionGroup");
        private readonly FunctionGroupId m_backupDspSystemClockFunctionGroupId = new FunctionGroupId("BackupDspSystemClockFunctionGroup");
        #endregion
        #region Constructors
        /// <summary>
        /// Nothing to initialise here. The identifier fields are set by their initialisers, and all
        /// groups are made inside the build methods.
        /// </summary>
        public SetupGroups()
        {
        }
        #endregion

        #region Implementing GroupBuilder
        /// <summary>
        /// Control side of the GroupBuilder contract: every setup control goes into the one tree
        /// built by BuildSetupControlGroup.
        /// </summary>
        protected override void BuildControlGroups()
        {
            BuildSetupControlGroup();
        }

        /// <summary>
        /// Function side of the GroupBuilder contract. BuildSetupFunctionGroups appends functions
        /// in the same section order as the controls, so a change to one build method needs the
        /// matching change in the other.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            BuildSetupFunctionGroups();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Registers every setup menu control in one NonRegular group, with nested groups where
        /// a setting repeats per DAW, per port, for production automation or for the clock. The
        /// order here is mirrored by BuildSetupFunctionGroups.
        /// </summary>
        private void BuildSetupControlGroup()
        {
            // Root of the control tree, with NonRegular regularity. An entry that needs another
            // regularity either passes it to AddControl itself or goes into a nested ControlGroup
            // whose own regularity applies to it.
            var setupControls = new ControlGroup("SetupControls", AssignerRegularity.NonRegular);
            // Screen brightness, surface brightness and hibernation settings. A setting with a
            // readout uses a value control and a Text control, for example FullHibernationTime and
            // FullHibernationTimeText. The function side adds FullTileHibernationTime twice, so
            // both controls have a function at the same place in the order.
            setupControls.AddControl("SelectScreenPageMenuSetupItem");
            setupControls.AddControl("DefaultScreenBrightness");
            setupControls.AddControl("ScreenBrightnessPresetRecall");
            setupControls.AddControl("ScreenBrightnessPresetStore");
            setupControls.AddControl("DefaultSurfaceBrightness");
            setupControls.AddControl("SurfaceBrightnessPresetRecall");
            setupControls.AddControl("SurfaceBrightnessPresetStore");
            setupControls.AddControl("PartialHibernationTime");
            setupControls.AddControl("PartialHibernationTimeText");
            setupControls.AddControl("FullHibernationTime");
            setupControls.AddControl("FullHibernationTimeText");
            setupControls.AddControl("HibernateScreensOnTimeoutCtrl");

            // Screen navigation and focus behaviour. These ten controls line up with the ten
            // functions from ScreenPageSetupOptionsItem to UserKeyScreenSelectionRight, even where
            // the names differ, such as ScreenFollowSelectCtrl and ScreenFollowSelectMode.
            setupControls.AddControl("SelectedSetupOption");
            setupControls.AddControl("SelectedSetupRouting");
            setupControls.AddControl("FocusLockMode");
            setupControls.AddControl("ScreenFollowSelectCtrl");
            setupControls.AddControl("EnableMuteGroupUserKeyToggle");
            setupControls.AddControl("FocusFaderQueryModeCtrl");
            setupControls.AddControl("RestrictChannelView");
            setupControls.AddControl("AnchorChannelView");
            setupControls.AddControl("UserKeyScreenSelectionLeft");
            setupControls.AddControl("UserKeyScreenSelectionRight");

            // Press-and-hold timing and the four screen selectors. PressHoldDuration and
            // PressHoldDurationText both map to the PressHoldDuration function, which is why that
            // function is added twice in a row on the other side.
            setupControls.AddControl("PressHoldDuration");
			setupControls.AddControl("PressHoldDurationText");
            setupControls.AddControl("OverviewScreen");
            setupControls.AddControl("AutomationScreen");
            setupControls.AddControl("EffectsScreen");
            setupControls.AddControl("SetupScreen");

            // Operating level, timecode status and keyboard language. The clocking controls are
            // named under ClockingSetup, while their functions are TimecodeSource,
            // ValidTimecodeReceived and ActualAndRequestedFrameRatesDiffer. Only their order ties
            // the two together.
            setupControls.AddControl("OperatingLevel");
            setupControls.AddControl("ClockingSetup.InputSelectButton");
            setupControls.AddControl("ClockingSetup.ValidTimecodeReceived");
            setupControls.AddControl("ClockingSetup.ActualAndRequestedFrameRatesDiffer");
            setupControls.AddControl("KeyboardInputLanguageCulture");

            // Shutdown request, matched by PowerManager.RequestShutdown on the function side.
            setupControls.AddControl("PowerManager.RequestShutdownCtrl");

            // Meter bridge and meter ballistics. Each duration or ratio has a value control and a
            // Text control, giving nine controls here. They match nine functions:
            // MeterBridgeControllerIsSubscribed, then four functions added twice each.
            setupControls.AddControl("MeterBridgeConnected");
            setupControls.AddControl("PeakHoldDuration");
            setupControls.AddControl("PeakHoldDurationText");
            setupControls.AddControl("OverloadHoldDuration");
            setupControls.AddControl("OverloadHoldDurationText");
            setupControls.AddControl("AttackRatio");
            setupControls.AddControl("AttackRatioText");
			setupControls.AddControl("ReleaseRatio");
            setupControls.AddControl("ReleaseRatioText");

            // Solo and PFL preferences; the additive, cancel and reselect settings come in
            // numbered pairs. On the function side the number becomes the regular and the AFL or
            // PFL choice becomes the regularity. For example, AdditiveSoloPfl2 lines up with
            // AdditiveSolo on Solography2Path regular 2.
            setupControls.AddControl("SoloInPlaceEnable");
            setupControls.AddControl("BackstopPflEnable");
            setupControls.AddControl("TilePflDisabled");
            setupControls.AddControl("AdditiveSoloAfl1");
            setupControls.AddControl("AdditiveSoloAfl2");
            setupControls.AddControl("AdditiveSoloPfl1");
            setupControls.AddControl("AdditiveSoloPfl2");
            setupControls.AddControl("CancelOnFaderOpenPfl1");
            setupControls.AddControl("CancelOnFaderOpenPfl2");
            setupControls.AddControl("ReselectOnFaderClosePfl1");
            setupControls.AddControl("ReselectOnFaderClosePfl2");

            // Meter source selection: six path types, each with four tap points, in a fixed
            // type-then-tap order. The function list repeats the same 24 names without the Ctrl
            // suffix, in the same order.
            setupControls.AddControl("ChanMeterSourceInputCtrl");
            setupControls.AddControl("ChanMeterSourcePostTrimCtrl");
            setupControls.AddControl("ChanMeterSourcePreFaderCtrl");
            setupControls.AddControl("ChanMeterSourcePostProcCtrl");
            setupControls.AddControl("AuxMeterSourceInputCtrl");
            setupControls.AddControl("AuxMeterSourcePostTrimCtrl");
            setupControls.AddControl("AuxMeterSourcePreFaderCtrl");
            setupControls.AddControl("AuxMeterSourcePostProcCtrl");
            setupControls.AddControl("StemMeterSourceInputCtrl");
            setupControls.AddControl("StemMeterSourcePostTrimCtrl");
            setupControls.AddControl("StemMeterSourcePreFaderCtrl");
            setupControls.AddControl("StemMeterSourcePostProcCtrl");
            setupControls.AddControl("MasterMeterSourceInputCtrl");
            setupControls.AddControl("MasterMeterSourcePostTrimCtrl");
            setupControls.AddControl("MasterMeterSourcePreFaderCtrl");
            setupControls.AddControl("MasterMeterSourcePostProcCtrl");
            setupControls.AddControl("TrackBusMeterSourceInputCtrl");
            setupControls.AddControl("TrackBusMeterSourcePostTrimCtrl");
            setupControls.AddControl("TrackBusMeterSourcePreFaderCtrl");
            setupControls.AddControl("TrackBusMeterSourcePostProcCtrl");
            setupControls.AddControl("MixMinusMeterSourceInputCtrl");
            setupControls.AddControl("MixMinusMeterSourcePostTrimCtrl");
            setupControls.AddControl("MixMinusMeterSourcePreFaderCtrl");
            setupControls.AddControl("MixMinusMeterSourcePostProcCtrl");

            // AddControl returns the group, so calls can be chained. The three loudness controls
            // are added to setupControls in the order written.
            setupControls.AddControl("LoudnessMeterGlobal.Start")
                         .AddControl("LoudnessMeterGlobal.Stop")
                         .AddControl("LoudnessMeterGlobal.Reset");

            // Present only when the offline IO indication option is on. The function method tests
            // the same flag at the same point, so either both trees have this entry or neither
            // does.
            if (Options.Options.HasOfflineIoIndication)
            {
                setupControls.AddControl("OfflineIoIndicationCtrl");
            }

            // Fader feel choices. The function side uses the same three names, each as a
            // ControlStatic function on the local panel.
            setupControls.AddControl("FaderFeelGenericCtrl.Light");
            setupControls.AddControl("FaderFeelGenericCtrl.Medium");
            setupControls.AddControl("FaderFeelGenericCtrl.Heavy");

            // Two folddown sets of 15 controls each, built from the prefix, for example
            // Default.CentreGain. The function loop uses the prefixes SystemDefaultFolddown and
            // AlternateFolddown in the same order, so the Default. controls line up with the
            // SystemDefaultFolddown functions.
            foreach (var setPrefix in new[] { "Default.", "Alternative." })
            {
                setupControls.AddControl(setPrefix + "CentreGain");
                setupControls.AddControl(setPrefix + "CentreGainText");
                setupControls.AddControl(setPrefix + "SurroundGain");
                setupControls.AddControl(setPrefix + "SurroundGainText");
                setupControls.AddControl(setPrefix + "SideToFrontGain");
                setupControls.AddControl(setPrefix + "SideToFrontGainText");
                setupControls.AddControl(setPrefix + "SideToRearGain");
                setupControls.AddControl(setPrefix + "SideToRearGainText");
                setupControls.AddControl(setPrefix + "TopToBottomGain");
                setupControls.AddControl(setPrefix + "TopToBottomGainText");
                setupControls.AddControl(setPrefix + "SurroundFolddownOverallGain");
                setupControls.AddControl(setPrefix + "SurroundFolddownOverallGainText");
                // Stereo overall gain is three separate selector controls rather than a value and
                // text pair. They match the functions ending in .0dB, .-3dB and .-6dB.
                setupControls.AddControl(setPrefix + "StereoFolddownOverallGain0dB");
                setupControls.AddControl(setPrefix + "StereoFolddownOverallGainMinus3dB");
                setupControls.AddControl(setPrefix + "StereoFolddownOverallGainMinus6dB");
            }

            // One block of ten controls for each automix group regular. The names come from
            // AutoMixSetupViewModel, with the regular folded into each name, so the view model and
            // the assigner work from the same strings.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AutomixGroup))
            {
                // GenerateValueAndDisplayCtrlName returns an array with the value control name at
                // ValueIndex and the text control name at TextIndex. Both are registered, value
                // first, for slave depth, attack and release in turn.
                var names = AutoMixSetupViewModel.GenerateValueAndDisplayCtrlName(AutoMixSetupViewModel.CtrlNames[AutoMixGroup.Column.SlaveDepth], regular);

                setupControls.AddControl(names[AutoMixSetupViewModel.ValueIndex]);
                setupControls.AddControl(names[AutoMixSetupViewModel.TextIndex]);

                names = AutoMixSetupViewModel.GenerateValueAndDisplayCtrlName(AutoMixSetupViewModel.CtrlNames[AutoMixGroup.Column.Attack], regular);

                setupControls.AddControl(names[AutoMixSetupViewModel.ValueIndex]);
                setupControls.AddControl(names[AutoMixSetupViewModel.TextIndex]);

                names = AutoMixSetupViewModel.GenerateValueAndDisplayCtrlName(AutoMixSetupViewModel.CtrlNames[AutoMixGroup.Column.Release], regular);

                setupControls.AddControl(names[AutoMixSetupViewModel.ValueIndex]);
                setupControls.AddControl(names[AutoMixSetupViewModel.TextIndex]);

                // The follow and legacy settings are on/off switches, so each gives a single LED
                // switch control name instead of a value and text pair.
                var name = AutoMixSetupViewModel.GenerateLedSwitchCtrlName(AutoMixSetupViewModel.CtrlNames[AutoMixGroup.Column.FollowMute], regular);

                setupControls.AddControl(name);

                name = AutoMixSetupViewModel.GenerateLedSwitchCtrlName(AutoMixSetupViewModel.CtrlNames[AutoMixGroup.Column.FollowMainFader], regular);

                setupControls.AddControl(name);

                name = AutoMixSetupViewModel.GenerateLedSwitchCtrlName(AutoMixSetupViewModel.CtrlNames[AutoMixGroup.Column.FollowSecondaryFader], regular);

                setupControls.AddControl(name);

                name = AutoMixSetupViewModel.GenerateLedSwitchCtrlName(AutoMixSetupViewModel.CtrlNames[AutoMixGroup.Column.LegacyMode], regular);

                setupControls.AddControl(name);
            }

            // VCA and group modes. The single and multiple additive-mode controls both map to
            // VcaGroupAdditiveMode, and the static and moving servo controls both map to
            // GroupServoMode. That is why each of those two functions is added twice.
            setupControls.AddControl("VcaGroupAdditiveModeSingleCtrl");
            setupControls.AddControl("VcaGroupAdditiveModeMultipleCtrl");
            setupControls.AddControl("GroupServoModeStaticCtrl");
            setupControls.AddControl("GroupServoModeMovingCtrl");
            setupControls.AddControl("VcaGroupAutoNullModeCtrl");
            setupControls.AddControl("GroupLockoutModeCtrl");

            // One control per channel naming option, walked in
            // ChannelNameOptionHelper.PriorityOrder. The function method walks the same sequence,
            // so the control for each option lines up with the function for that option.
            foreach (var option in ChannelNameOptionHelper.PriorityOrder)
            {
                setupControls.AddControl(option.GetSettingControlName());
            }

            // Global and four group rehearse-mode controls, matched by RehearseMode and by
            // Group1RehearseMode to Group4RehearseMode.
            setupControls.AddControl("GlobalRehearseModeCtrl");
            setupControls.AddControl("Group1RehearseModeCtrl");
            setupControls.AddControl("Group2RehearseModeCtrl");
            setupControls.AddControl("Group3RehearseModeCtrl");
            setupControls.AddControl("Group4RehearseModeCtrl");

            // One protocol control per controlled DAW regular. It is nested so its regularity,
            // Daw, applies per DAW instead of NonRegular.
            var dawControlProtocolSetupControls = new ControlGroup("dawControlProtocolSetupControls", PerControlledDawRegularity);
            // Attached to the root at this point in the order, between the rehearse-mode controls
            // and Daw.MasterDaw. The function method attaches its per-DAW group at the same point.
            setupControls.AddControlGroup(dawControlProtocolSetupControls);
            // Every Daw regular gets a control with the same name, Daw.Protocol.Hui, told apart
            // only by the regular passed as a named argument. If AllRegulars yields no regulars,
            // this group gets no controls.
            AssignerRegularityHelper.AllRegulars(PerControlledDawRegularity).ForEach(reg => dawControlProtocolSetupControls.AddControl("Daw.Protocol.Hui", regular: reg));

            // Per-port group: one Daw.PortSetup.DawNumber control for each PortSetup regular, in
            // the order AllRegulars returns them.
            var dawControlPortSetupControls = new ControlGroup("dawControlPortSetupControls", PerDawControlMidiPortRegularity);
            setupControls.AddControlGroup(dawControlPortSetupControls);
            AssignerRegularityHelper.AllRegulars(PerDawControlMidiPortRegularity).ForEach(reg => dawControlPortSetupControls.AddControl("Daw.PortSetup.DawNumber", regular: reg));

            // Master DAW selection stays in the root group. Its function slot holds MasterDaw when
            // DAW control is enabled and NoFunctionId otherwise.
            setupControls.AddControl("Daw.MasterDaw");

            // Network service controls use NonRegular with both regulars at default. Their
            // functions run on the engine.
            setupControls.AddControl("Snmp.Enabled", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("Snmp.Username", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("Snmp.Privacy", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("Snmp.Authentication", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("Snmp.PrivProtocol", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("Snmp.AuthProtocol", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("Snmp.ExportMibFile", AssignerRegularity.NonRegular, default(int), default(int));

            // Ember+ service controls. The matching functions are ControlStatic and carry a .Main
            // suffix, so these names do not match their functions by text.
            setupControls.AddControl("EmberPlus.Enabled", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("EmberPlus.PortNumber", AssignerRegularity.NonRegular, default(int), default(int));

            // TSL UMD controls. The UDP and TCP protocol controls both map to TslUmdProtocol.Main,
            // which is added twice on the function side. The port, screen and DLE controls map one
            // to one.
            setupControls.AddControl("TslUmd.PortNumber", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("TslUmd.ScreenId", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("TslUmd.ProtocolUdpCtrl", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("TslUmd.ProtocolTcpCtrl", AssignerRegularity.NonRegular, default(int), default(int));
            setupControls.AddControl("TslUmd.IsUdpExpectingToReceiveDleCtrl", AssignerRegularity.NonRegular, default(int), default(int));

            // Dante domain controls use the short AddControl overload. Their functions share these
            // exact names and are ControlStatic with the minimum ControlStatic regular.
            setupControls.AddControl("DanteDomains.DdmNameOrIpAddress");
            setupControls.AddControl("DanteDomains.DdmPort");
            setupControls.AddControl("DanteDomains.DomainHandlerState");
            setupControls.AddControl("DanteDomains.DomainHandlerStateDescription");
            setupControls.AddControl("DanteDomains.UserName");
            setupControls.AddControl("DanteDomains.UserPassword");
            setupControls.AddControl("DanteDomains.AvailableDomains");
            setupControls.AddControl("DanteDomains.SelectedDomain");
            setupControls.AddControl("DanteDomains.CurrentDomain");
            setupControls.AddControl("DanteDomains.AttemptReconnection");

            // Production automation controls live in their own nested group with the
            // PriroraProdAutoPathControlGroup regularity, although each entry below passes
            // NonRegular itself.
            var productionAutomationControls = new ControlGroup("ProductionAutomationControls", AssignerRegularity.PriroraProdAutoPathControlGroup);
            setupControls.AddControlGroup(productionAutomationControls);
            productionAutomationControls.AddControl("ProdAuto.OnOff", AssignerRegularity.NonRegular, default(int), default(int));
            productionAutomationControls.AddControl("ProdAuto.ShowfileControlEnabled", AssignerRegularity.NonRegular, default(int), default(int));
            productionAutomationControls.AddControl("ProdAuto.RestartConnection", AssignerRegularity.NonRegular, default(int), default(int));
            // Channel and master path counts each have a value control and a Text control.
            // NumChannelPathsEnabled and NumMasterPathsEnabled are each added twice on the
            // function side to match.
            productionAutomationControls.AddControl("ProdAuto.NChannelsCtrl", AssignerRegularity.NonRegular, default(int), default(int));
            productionAutomationControls.AddControl("ProdAuto.NChannelsText", AssignerRegularity.NonRegular, default(int), default(int));
            productionAutomationControls.AddControl("ProdAuto.NMastersCtrl", AssignerRegularity.NonRegular, default(int), default(int));
            productionAutomationControls.AddControl("ProdAuto.NMastersText", AssignerRegularity.NonRegular, default(int), default(int));
            // One path assignment control per Control regular, then one per DeviceController
            // regular. All share the same name and are told apart by regularity and regular. The
            // function loops use the same order, Control first.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Control))
            {
                productionAutomationControls.AddControl("ProdAuto.AssignedPath.RegularityRegular", AssignerRegularity.Control, regular, default(int));
            }
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DeviceController))
            {
                productionAutomationControls.AddControl("ProdAuto.AssignedPath.RegularityRegular", AssignerRegularity.DeviceController, regular, default(int));
            }

            // System time and NTP settings, followed by the two sample-rate selectors, each
            // matched in order by a ControlStatic engine function.
            setupControls.AddControl("SystemTime.NtpServerAddress");
            setupControls.AddControl("SystemTime.SystemTimeManualUpdateText");
            setupControls.AddControl("SystemTime.SystemDateManualUpdateText");
            setupControls.AddControl("SystemTime.NtpSyncOnOffStatus");
            setupControls.AddControl("SystemTime.LastNtpRequestSuccessful");
            setupControls.AddControl("SystemTime.SystemTimeZoneManualUpdate");
            setupControls.AddControl("SystemTime.SystemTimeZonesAvailable");
            setupControls.AddControl("SampleRate48K");
            setupControls.AddControl("SampleRate96K");

            // Manual video frame rate selectors. SelectNTSC matches the function built from
            // VideoFormat.Sd525i59_94, the fourth entry on the function side.
            setupControls.AddControl("SelectPAL24DF");
            setupControls.AddControl("SelectPAL24");
            setupControls.AddControl("SelectPAL25");
            setupControls.AddControl("SelectNTSC");

            // System clock group, created from its identifier field. It holds the requested sync
            // source, OCP input and video format, then a nested NonRegular group of achieved
            // values, and LocalIoFitted is chained after that. On the function side, the main DSP
            // achieved-clock group takes the place of the nested group.
            var systemClockControlGroup = new ControlGroup(m_systemClockControlGroupId)
                .AddControl("Clock_SyncSource").AddControl("Clock_SyncOcpInput").AddControl("Clock_SyncVideoFormat")
                    .AddControlGroup(new ControlGroup("AchievedSourceControls", AssignerRegularity.NonRegular).AddControl("Clock_AchievedSyncSource").AddControl("Clock_AchievedSyncOcpInput").AddControl("Clock_AchievedVideoFormat"))
                .AddControl("LocalIoFitted");

            // Attached after the frame rate selectors, the same point where the function method
            // attaches systemClockFunctionGroup.
            setupControls.AddControlGroup(systemClockControlGroup);

            // Console and Dante names plus two view options. On the function side,
            // ConsoleNameSetting is the one whose location is chosen at build time from the
            // machine rank.
            setupControls.AddControl("ConsoleNameSetting");
            setupControls.AddControl("DanteOwnershipName");
            setupControls.AddControl("QuickControlOptions.ShowPathName");
            setupControls.AddControl("ApplicationViewSetupControl");

            // Signal switcher controls repeat once per OneToMany regular. Each block holds five
            // named controls followed by a run of detector selectors.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.OneToMany))
            {
                // Every control for a switcher is keyed by the regular number, for example
                // "SignalSwitchers.2.InputBSelect". Functions do not carry this prefix and are
                // told apart by passing the regular with OneToMany.
                var prefix = "SignalSwitchers." + regular.ToString() + ".";

                setupControls.AddControl(prefix + "InputBSelect")
                      .AddControl(prefix + "EnableBidirectionalSwitching")
                      .AddControl(prefix + "InputARouteNames")
                      .AddControl(prefix + "InputBRouteNames")
                      .AddControl(prefix + "NumLegs");

                // The detector selector count is one more than the number of ManyToMany regulars,
                // with j starting at 0. With four such regulars, the names run from
                // Detector.Select0 to Detector.Select4, five controls per switcher.
                for (int j = 0; j < 1 + AssignerRegularityHelper.NumRegulars(AssignerRegularity.ManyToMany); j++)
                {
                    setupControls.AddControl(prefix + "Detector.Select" + j.ToString());
                }
            }

            // Automation and mix-pass controls. AutoEnable matches AutomationEnable and
            // StorePendingData matches ProjectStorePendingData. The rest share their names with
            // their functions, in the same order.
            setupControls.AddControl("AutoEnable");
            setupControls.AddControl("MixPassNotes");
            setupControls.AddControl("MixPassList");
            setupControls.AddControl("StoreMix");
            setupControls.AddControl("LoadRevertMixPass");
            setupControls.AddControl("CurrentPassInfo");
            setupControls.AddControl("RevertPassInfo");
            setupControls.AddControl("LoadMixPass");
            setupControls.AddControl("RemoveMixPass");
            setupControls.AddControl("RenameMixPass");
            setupControls.AddControl("StoreMixAs");
            setupControls.AddControl("MixPassNotes");
            setupControls.AddControl("RollbackThreshold");
            setupControls.AddControl("StorePendingData");

            // Access control levels, matched by the AccessControlLevels engine function.
            setupControls.AddControl("AccessControl.AccessControlLevels");

            // FFT overlay options, matched by FftOverlayEnable and FftOverlayFollowSelectedOn,
            // both on the local panel.
            setupControls.AddControl("FftGlobalEnable");
            setupControls.AddControl("FftFollowSelectedPath");

            // Last entries of the control tree: the master and focus fader paths, matched by
            // MasterFaderPath and FocusFaderPath at the end of the function method.
            setupControls.AddControl("MasterFaderPathRegularityRegular");
            setupControls.AddControl("FocusFaderPathRegularityRegular");
        }

        /// <summary>
        /// Builds the function tree for the setup menu, following BuildSetupControlGroup section by
        /// section. Where a DAW function is unavailable under the current options, a NoFunctionId
        /// entry is added in its place. Those sections therefore keep as many entries as their
        /// controls.
        /// </summary>
        private void BuildSetupFunctionGroups()
        {
            // Root function group, NonRegular like the control root. Most calls below pass a
            // regularity, two regulars and a location, and the location picks LocalPanel or Engine
            // for each function.
            var setupFunctions = new FunctionGroup("SetupFunctions", AssignerRegularity.NonRegular);
            // Only the name is given here, so the regularity, regulars and location come from the
            // defaults of AddFunction.
            setupFunctions.AddFunction("ScreenPageSetupItem");
            // Brightness and hibernation functions are NonRegular and sit on the local panel. The
            // store and recall functions line up with the preset store and recall controls in the
            // same order.
            setupFunctions.AddFunction("DefaultScreenBrightness", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("RecallDefaultScreenBrightness", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("StoreDefaultScreenBrightness", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("DefaultSurfaceBrightness", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("RecallDefaultSurfaceBrightness", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("StoreDefaultSurfaceBrightness", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("PartialTileHibernationTime", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            // Second entry for the same function, paired with PartialHibernationTimeText. The
            // value control and the text control share one function.
            setupFunctions.AddFunction("PartialTileHibernationTime", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
			setupFunctions.AddFunction("FullTileHibernationTime", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("FullTileHibernationTime", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("HibernateScreensOnTimeout", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);

            // The setup option and routing page functions pass no location, so theirs comes from
            // the AddFunction default, unlike the local-panel entries around them.
            setupFunctions.AddFunction("ScreenPageSetupOptionsItem", AssignerRegularity.NonRegular, default(int), default(int));
            setupFunctions.AddFunction("ScreenPageSetupRoutingItem", AssignerRegularity.NonRegular, default(int), default(int));
            setupFunctions.AddFunction("FocusLockMode", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("ScreenFollowSelectMode", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            // Paired with EnableMuteGroupUserKeyToggle. The function name differs entirely from
            // the control name, and only its position links the two.
            setupFunctions.AddFunction("MasterTile.MuteOnlyOrMuteUserMode.MuteUser", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("ShowQueryOnFocusFader", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("RestrictToOneChannelView", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("AnchorChannelViewFunction", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("UserKeyScreenSelectionLeft", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("UserKeyScreenSelectionRight", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            // From here the regularity is ControlStatic. The regulars are left at their defaults,
            // and only the location is given, by name.
            setupFunctions.AddFunction("PressHoldDuration", AssignerRegularity.ControlStatic,                       loc: AssignerFunctionLocation.LocalPanel);
			// Second PressHoldDuration entry, for PressHoldDurationText.
			setupFunctions.AddFunction("PressHoldDuration", AssignerRegularity.ControlStatic,                       loc: AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("SelectOverviewScreen", AssignerRegularity.ControlStatic,                    loc: AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("SelectAutomationScreen", AssignerRegularity.ControlStatic,                  loc: AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("SelectEffectsScreen", AssignerRegularity.ControlStatic,                     loc: AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("SelectSetupScreen", AssignerRegularity.ControlStatic,                       loc: AssignerFunctionLocation.LocalPanel);

            // Operating level and timecode functions are placed on the engine, while
            // KeyboardInputLanguage stays on the local panel.
            setupFunctions.AddFunction("OperatingLevel", AssignerRegularity.ControlStatic,                          loc: AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TimecodeSource", AssignerRegularity.ControlStatic,                          loc: AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ValidTimecodeReceived", AssignerRegularity.ControlStatic,                   loc: AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ActualAndRequestedFrameRatesDiffer", AssignerRegularity.ControlStatic,     loc: AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("KeyboardInputLanguage", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.LocalPanel);

            // The shutdown request stays NonRegular and on the local panel, like the display
            // settings above.
            setupFunctions.AddFunction("PowerManager.RequestShutdown", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);

            // MeterBridgeControllerIsSubscribed pairs with MeterBridgeConnected. Each later meter
            // function appears twice, once for its value control and once for its Text control.
            setupFunctions.AddFunction("MeterBridgeControllerIsSubscribed", AssignerRegularity.ControlStatic,      default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("MeterPeakHoldDuration", AssignerRegularity.ControlStatic,                  default(int), default(int), AssignerFunctionLocation.LocalPanel);
			setupFunctions.AddFunction("MeterPeakHoldDuration", AssignerRegularity.ControlStatic,                  default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("MeterOverloadHoldDuration", AssignerRegularity.ControlStatic,              default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("MeterOverloadHoldDuration", AssignerRegularity.ControlStatic,              default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("MeterAttackRate", AssignerRegularity.ControlStatic,                        default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("MeterAttackRate", AssignerRegularity.ControlStatic,                        default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("MeterReleaseRate", AssignerRegularity.ControlStatic,                       default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("MeterReleaseRate", AssignerRegularity.ControlStatic,                       default(int), default(int), AssignerFunctionLocation.LocalPanel);

            // Solo-in-place and backstop PFL go to the engine. DisableTilePflSwitch, paired with
            // TilePflDisabled, is NonRegular on the local panel.
            setupFunctions.AddFunction("SoloInPlaceEnable", AssignerRegularity.ControlStatic,                       default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("BackstopPflEnable", AssignerRegularity.ControlStatic,                       default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DisableTilePflSwitch", AssignerRegularity.NonRegular,  default(int), default(int), AssignerFunctionLocation.LocalPanel);
            // SolographyPath regulars 1 and 2 pair with AdditiveSoloAfl1 and AdditiveSoloAfl2.
            // Solography2Path regulars 1 and 2 pair with AdditiveSoloPfl1 and AdditiveSoloPfl2.
            // The function name stays AdditiveSolo throughout, and the regularity and regular tell
            // the four apart.
            setupFunctions.AddFunction("AdditiveSolo", AssignerRegularity.SolographyPath,        1, default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("AdditiveSolo", AssignerRegularity.SolographyPath,        2, default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("AdditiveSolo", AssignerRegularity.Solography2Path,       1, default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("AdditiveSolo", AssignerRegularity.Solography2Path,       2, default(int), AssignerFunctionLocation.Engine);
            // Cancel and re-enable on fader are registered only for Solography2Path, regulars 1
            // and 2, matching the Pfl1 and Pfl2 controls.
            setupFunctions.AddFunction("PflCancelOnFaderOn", AssignerRegularity.Solography2Path, 1, default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("PflCancelOnFaderOn", AssignerRegularity.Solography2Path, 2, default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("PflReenableOnFaderOff", AssignerRegularity.Solography2Path, 1, default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("PflReenableOnFaderOff", AssignerRegularity.Solography2Path, 2, default(int), AssignerFunctionLocation.Engine);

            // Twenty-four meter source functions on the engine, in the same type-then-tap order as
            // the controls.
            setupFunctions.AddFunction("ChanMeterSourceInput", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ChanMeterSourcePostTrim", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ChanMeterSourcePreFader", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ChanMeterSourcePostProc", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("AuxMeterSourceInput", AssignerRegularity.ControlStatic,    default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("AuxMeterSourcePostTrim", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("AuxMeterSourcePreFader", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("AuxMeterSourcePostProc", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("StemMeterSourceInput", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("StemMeterSourcePostTrim", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("StemMeterSourcePreFader", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("StemMeterSourcePostProc", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MasterMeterSourceInput", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MasterMeterSourcePostTrim", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MasterMeterSourcePreFader", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MasterMeterSourcePostProc", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TrackBusMeterSourceInput", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TrackBusMeterSourcePostTrim", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TrackBusMeterSourcePreFader", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TrackBusMeterSourcePostProc", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MixMinusMeterSourceInput", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MixMinusMeterSourcePostTrim", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MixMinusMeterSourcePreFader", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MixMinusMeterSourcePostProc", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // Loudness start, stop and reset, chained the same way as on the control side.
            setupFunctions.AddFunction("LoudnessMeterGlobalStart", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine)
                          .AddFunction("LoudnessMeterGlobalStop", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine)
                          .AddFunction("LoudnessMeterGlobalReset", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // Same option check as in the control method, so the offline IO function exists
            // exactly when its control does.
            if (Options.Options.HasOfflineIoIndication)
            {
                setupFunctions.AddFunction("OfflineIoIndication", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            }
            

            // Fader feel functions reuse the control names and stay on the local panel.
            setupFunctions.AddFunction("FaderFeelGenericCtrl.Light", AssignerRegularity.ControlStatic,             default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("FaderFeelGenericCtrl.Medium", AssignerRegularity.ControlStatic,            default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("FaderFeelGenericCtrl.Heavy", AssignerRegularity.ControlStatic,              default(int), default(int), AssignerFunctionLocation.LocalPanel);
            
            // Folddown functions for the two sets. Each gain is added twice to match its value and
            // Text controls; for example, SystemDefaultFolddownCentreToLR pairs with
            // Default.CentreGain and Default.CentreGainText.
            foreach (var setPrefix in new[] { "SystemDefaultFolddown", "AlternateFolddown" })
            {
                setupFunctions.AddFunction(setPrefix + "CentreToLR", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "CentreToLR", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "SurroundToFront", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "SurroundToFront", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "SideToFront", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "SideToFront", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "SideToRear", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "SideToRear", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "TopToBottom", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "TopToBottom", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "SurroundFolddownOverallGain", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "SurroundFolddownOverallGain", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                // The three stereo overall gain functions each appear once, one per selector
                // control.
                setupFunctions.AddFunction(setPrefix + "StereoFolddownOverallGain.0dB", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "StereoFolddownOverallGain.-3dB", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction(setPrefix + "StereoFolddownOverallGain.-6dB", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            }

            // Each automix group regular gets the same ten-entry layout as the control loop:
            // depth, attack and release twice each, then the four switches once each.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AutomixGroup))
            {
                setupFunctions.AddFunction("AutoMixGroupSlaveDepth", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupSlaveDepth", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupAttack", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupAttack", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupRelease", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupRelease", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupFollowMute", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupFollowMainFader", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupFollowSecondaryFader", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
                setupFunctions.AddFunction("AutoMixGroupLegacyMode", AssignerRegularity.AutomixGroup, regular, default(int), AssignerFunctionLocation.Engine);
            }

            // VCA and group mode functions on the engine. The first four lines are two pairs, one
            // function per pair of mode controls.
            setupFunctions.AddFunction("VcaGroupAdditiveMode", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("VcaGroupAdditiveMode", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("GroupServoMode", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("GroupServoMode", AssignerRegularity.ControlStatic,  default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("VcaGroupAutoNullMode", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("GroupLockoutMode", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // Same walk over ChannelNameOptionHelper.PriorityOrder as in the control method.
            foreach (var setting in ChannelNameOptionHelper.PriorityOrder)
            {
                // Function names come from the helper, while the control names come from
                // GetSettingControlName on the option itself.
                var funcName = ChannelNameOptionHelper.GetSettingFunctionName(setting);
                setupFunctions.AddFunction(funcName, AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.Engine);
            }

            // Global and four group rehearse-mode functions on the engine, matching the five
            // rehearse controls.
            setupFunctions.AddFunction("RehearseMode", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Group1RehearseMode", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Group2RehearseMode", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Group3RehearseMode", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Group4RehearseMode", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // Per-DAW function group, using the same regularity constant as its control group.
            var dawControlProtocolSetupFunctions = new FunctionGroup("dawControlProtocolSetupFunctions", PerControlledDawRegularity);
            setupFunctions.AddFunctionGroup(dawControlProtocolSetupFunctions);
            // Each Daw regular gets one entry either way: DawTypeHui on the engine when DAW
            // control is available, NoFunctionId otherwise. The entry count therefore equals the
            // number of Daw.Protocol.Hui controls.
            AssignerRegularityHelper.AllRegulars(PerControlledDawRegularity).ForEach(delegate (int regular)
            {if (Options.Options.HasDawControl)
            {
                dawControlProtocolSetupFunctions.AddFunction("DawTypeHui", regular: regular, loc: AssignerFunctionLocation.Engine);
            }
            else
            {
                dawControlProtocolSetupFunctions.AddFunction(GroupBuilder.NoFunctionId);
            }});
             
            // Per-port function group, same regularity constant as the per-port control group.
            var dawControlPortSetupFunctions = new FunctionGroup("dawControlPortSetupFunctions", PerDawControlMidiPortRegularity);
            setupFunctions.AddFunctionGroup(dawControlPortSetupFunctions);
            // Same pattern for ports: PortDawAssignment or NoFunctionId for each PortSetup
            // regular.
            AssignerRegularityHelper.AllRegulars(PerDawControlMidiPortRegularity).ForEach(delegate (int regular)
            {
                if (Options.Options.HasDawControl)
                {
                    dawControlPortSetupFunctions.AddFunction("PortDawAssignment", regular: regular, loc: AssignerFunctionLocation.Engine);
                }
                else
                {
                    dawControlPortSetupFunctions.AddFunction(GroupBuilder.NoFunctionId);
                }
            });
            // Master DAW slot. It is filled with NoFunctionId when DAW control is off, so the
            // entries after it keep their positions relative to the controls.
            if (Options.Options.HasDawControl)
            {
                setupFunctions.AddFunction("MasterDaw", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            }
            else
            {
                setupFunctions.AddFunction(GroupBuilder.NoFunctionId);
            }

            // SNMP functions share their control names exactly, keep the NonRegular regularity and
            // run on the engine.
            setupFunctions.AddFunction("Snmp.Enabled", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Snmp.Username", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Snmp.Privacy", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Snmp.Authentication", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Snmp.PrivProtocol", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Snmp.AuthProtocol", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("Snmp.ExportMibFile", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.Engine);

            // Ember+ and TSL UMD functions are ControlStatic with a .Main suffix.
            // TslUmdProtocol.Main is added twice, once for the UDP control and once for the TCP
            // control.
            setupFunctions.AddFunction("EmberPlusServiceEnabled.Main", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("EmberPlusServicePort.Main", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            setupFunctions.AddFunction("TslUmdServicePort.Main", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TslUmdScreenId.Main", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TslUmdProtocol.Main", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TslUmdProtocol.Main", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("TslUmdIsUdpExpectingToReceiveDle.Main", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // Dante domain functions pass the minimum ControlStatic regular, cast to int, as the
            // first regular, instead of the default used by most ControlStatic entries.
            setupFunctions.AddFunction("DanteDomains.DdmNameOrIpAddress", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.DdmPort", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.DomainHandlerState", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.DomainHandlerStateDescription", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.UserName", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.UserPassword", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.AvailableDomains", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.SelectedDomain", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.CurrentDomain", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("DanteDomains.AttemptReconnection", AssignerRegularity.ControlStatic, (int)AssignerRegularityHelper.Min(AssignerRegularity.ControlStatic), default(int), AssignerFunctionLocation.Engine);

            // Nested production automation function group with the same regularity as its control
            // group. Its fixed entries are ControlStatic, while the matching control entries are
            // NonRegular.
            var productionAutomationFunctions = new FunctionGroup("ProductionAutomationFunctions", AssignerRegularity.PriroraProdAutoPathControlGroup);
            setupFunctions.AddFunctionGroup(productionAutomationFunctions);
            productionAutomationFunctions.AddFunction("ProductionAutomationEnable", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            productionAutomationFunctions.AddFunction("ProductionAutomationShowfileControlEnabled", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            productionAutomationFunctions.AddFunction("ProductionAutomationRestartConnection", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            // Channel and master path counts are each added twice, matching their value and Text
            // controls.
            productionAutomationFunctions.AddFunction("NumChannelPathsEnabled", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            productionAutomationFunctions.AddFunction("NumChannelPathsEnabled", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            productionAutomationFunctions.AddFunction("NumMasterPathsEnabled", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            productionAutomationFunctions.AddFunction("NumMasterPathsEnabled", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            // Path assignment functions follow the control loops exactly: all Control regulars,
            // then all DeviceController regulars, each passing the regular as the first regular.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Control))
            {
                productionAutomationFunctions.AddFunction("ProdAutoPathAssignment", AssignerRegularity.Control, regular, default(int), AssignerFunctionLocation.Engine);
            }
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DeviceController))
            {
                productionAutomationFunctions.AddFunction("ProdAutoPathAssignment", AssignerRegularity.DeviceController, regular, default(int), AssignerFunctionLocation.Engine);
            }

            // System time, NTP and sample rate functions, all ControlStatic on the engine.
            setupFunctions.AddFunction("NtpIpAddress", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("UpdateSystemTime", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("UpdateSystemDate", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("NtpSyncToggle", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("LastNtpConnectionSuccessful", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("UpdateSystemTimeZone", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("AvailableSystemTimeZones", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("SampleRate.48k", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("SampleRate.96k", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // Each frame rate function name is "ManualVideoFrameRate." followed by the
            // VideoFormat's description text, so these names depend on what ToDescription returns
            // for each value.
            setupFunctions.AddFunction("ManualVideoFrameRate." + VideoFormat.PAL24DF.ToDescription(), AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ManualVideoFrameRate." + VideoFormat.PAL24.ToDescription(), AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ManualVideoFrameRate." + VideoFormat.PAL25.ToDescription(), AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ManualVideoFrameRate." + VideoFormat.Sd525i59_94.ToDescription(), AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // Requested clock settings: three functions built with only a name and a location.
            var systemClockFunctionGroup = new FunctionGroup(m_systemClockFunctionGroupId)
                .AddFunction("SyncSource", loc: AssignerFunctionLocation.Engine).AddFunction("SyncOcpInput", loc: AssignerFunctionLocation.Engine).AddFunction("SyncVideoFormat", loc: AssignerFunctionLocation.Engine);

            // Achieved clock values from the main DSP, in the same source, OCP input and video
            // format order as the AchievedSourceControls group.
            var mainDspClockFunctionGroup = new FunctionGroup(m_mainDspSystemClockFunctionGroupId)
                .AddFunction("MainDspAchievedSyncSource", loc: AssignerFunctionLocation.Engine).AddFunction("MainDspAchievedSyncOcpInput", loc: AssignerFunctionLocation.Engine).AddFunction("MainDspAchievedSyncVideoFormat", loc: AssignerFunctionLocation.Engine);

            var backupDspClockFunctionGroup = new FunctionGroup(m_backupDspSystemClockFunctionGroupId)
                .AddFunction("BackupDspAchievedSyncSource", loc: AssignerFunctionLocation.Engine).AddFunction("BackupDspAchievedSyncOcpInput", loc: AssignerFunctionLocation.Engine).AddFunction("BackupDspAchievedSyncVideoFormat", loc: AssignerFunctionLocation.Engine);

            // The main DSP group is attached under the ActiveDspSwapPoint name. It takes the place
            // that AchievedSourceControls takes among the clock controls, before LocalIoFitted.
            systemClockFunctionGroup.AddFunctionGroup(mainDspClockFunctionGroup, ActiveDspSwapPoint);

            // Added after the nested group, matching where LocalIoFitted sits after
            // AchievedSourceControls.
            systemClockFunctionGroup.AddFunction("LocalIoFitted", loc: AssignerFunctionLocation.Engine);

            // Attached after the frame rate functions, mirroring where the control method attaches
            // the clock control group.
            setupFunctions.AddFunctionGroup(systemClockFunctionGroup);

            // Chosen when this method runs. On a machine whose rank is Slave, the console name
            // function sits on the local panel; on any other rank it sits on the engine.
            var consoleNameLocation = NetworkGroupManager.Instance.GetMachineRank() == MachineRank.Slave ? AssignerFunctionLocation.LocalPanel : AssignerFunctionLocation.Engine;
            setupFunctions.AddFunction("ConsoleNameSetting", AssignerRegularity.ControlStatic, default(int), default(int), consoleNameLocation);
            // Dante ownership name pairs with the DanteOwnershipName control. The two view option
            // functions after it stay on the local panel.
            setupFunctions.AddFunction("Dante.OwnershipName", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("QuickControlOptions.ShowPathName", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("ApplicationViewSetupFunction", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);

            // For each OneToMany regular, the five switcher functions share names across regulars
            // and take the regular as the first regular, chained as on the control side.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.OneToMany))
            {
                // The route name functions use names with spaces, "Input A Route Names" and "Input
                // B Route Names", unlike the control names.
                setupFunctions.AddFunction("SignalSwitcherInputB", AssignerRegularity.OneToMany, regular, default(int), AssignerFunctionLocation.Engine)
                          .AddFunction("SignalSwitcherBidirectional", AssignerRegularity.OneToMany, regular, default(int), AssignerFunctionLocation.Engine)
                          .AddFunction("Input A Route Names", AssignerRegularity.OneToMany, regular, default(int), AssignerFunctionLocation.Engine)
                          .AddFunction("Input B Route Names", AssignerRegularity.OneToMany, regular, default(int), AssignerFunctionLocation.Engine)
                          .AddFunction("SignalSwitcherNumLegs", AssignerRegularity.OneToMany, regular, default(int), AssignerFunctionLocation.Engine);
                // Auto-switch entries run from one below the minimum ManyToMany regular up to the
                // maximum, both ends included. If the minimum were 1 and the maximum 4, the
                // suffixes would run from Switch0 to Switch4, five entries.
                for (var rackSlotIndex = AssignerRegularityHelper.Min(AssignerRegularity.ManyToMany) - 1; rackSlotIndex <= AssignerRegularityHelper.Max(AssignerRegularity.ManyToMany); rackSlotIndex++)
                {
                    setupFunctions.AddFunction("SignalSwitcherAutoSwitch.RackSlotRegular.Switch" + rackSlotIndex.ToString(), AssignerRegularity.OneToMany, regular, default(int),
                                                    AssignerFunctionLocation.Engine);
                }
            }

            // Mix pass functions, in the same order as the controls. AutomationEnable pairs with
            // AutoEnable and ProjectStorePendingData pairs with StorePendingData.
            setupFunctions.AddFunction("AutomationEnable", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MixPassNotes", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MixPassList", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("StoreMix", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("LoadRevertMixPass", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("CurrentPassInfo", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("RevertPassInfo", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("LoadMixPass", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("RemoveMixPass", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("RenameMixPass", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("StoreMixAs", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("MixPassNotes", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("RollbackThreshold", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);
            setupFunctions.AddFunction("ProjectStorePendingData", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // Access control levels on the engine, paired with AccessControl.AccessControlLevels.
            setupFunctions.AddFunction("AccessControlLevels", AssignerRegularity.ControlStatic, default(int), default(int), AssignerFunctionLocation.Engine);

            // FFT overlay functions are NonRegular on the local panel, paired with FftGlobalEnable
            // and FftFollowSelectedPath.
            setupFunctions.AddFunction("FftOverlayEnable", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("FftOverlayFollowSelectedOn", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);

            // Closing entries for the master and focus fader paths, local panel, matching the last
            // two controls of the control tree.
            setupFunctions.AddFunction("MasterFaderPath", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
            setupFunctions.AddFunction("FocusFaderPath", AssignerRegularity.NonRegular, default(int), default(int), AssignerFunctionLocation.LocalPanel);
        }
        #endregion

    }
}
