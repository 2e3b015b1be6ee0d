/*
 * Tracks what a KVM's left and right screens show and turns that into one KvmFunctions command.
 * Each screen shows one of two internal sources or an external one. External-switch and
 * internal-return triggers call CallExternal and ReturnToInternalScreen. These change leftScreen,
 * rightScreen and externalOption, then call UpdateTheKvm. UpdateTheKvm maps the screen pair to a
 * command, sends it through the command function and refreshes every external switch LED.
 * Connection reports from the KVM arrive through the connection function. They can force both
 * screens back to the defaults, and they set the validity of six of the external switches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.Severity;

namespace KvmCardProxy
{
    internal class  KvmControl
    {
        /// <summary>
        /// Output-only function that carries the chosen KvmFunctions value to the KVM. It is built
        /// with TwoInternalInputs1AtLeft2AtRight as its starting value, forbids input and allows
        /// output. UpdateTheKvm sends through it, and PrintStatus reads its last displayed value.
        /// </summary>
        private class  KvmCommandFunction : AssignerFunction
        {
            public KvmCommandFunction(AssignerRegularity regularity, int regular) : base("KVM Command Function", regularity, regular, 0, DisplayAs.Button, new EnumValueEventArgs<KvmFunctions>(KvmFunctions.TwoInternalInputs1AtLeft2AtRight), InputValidity.Forbidden, OutputValidity.Allowed, DisplayUnits.OneValuePerSetLevel, LedColourType.None, true)
            {
            }

            /// <summary>
            /// Input is forbidden for this function, so any value that still arrives is only logged
            /// as an error and changes no state.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
                severity.TraceEvent (TraceEventType.Error, 0, "KvmCommandFunction: Not expecting input. Got {0}", e);
            }
        }

        /// <summary>
        /// Input-only function (input required, output forbidden) that receives connection reports
        /// from the KVM. It passes every value straight to HandleKvmConnections on the owning
        /// control.
        /// </summary>
        private class  KvmConnectionFunction : AssignerFunction
        {
            private readonly KvmControl control;

            public KvmConnectionFunction(KvmControl control, AssignerRegularity regularity, int regular) : base("KVM Connection Function", regularity, regular, 0, DisplayAs.TwoStateText, null, InputValidity.Required, OutputValidity.Forbidden, DisplayUnits.OneValuePerSetLevel, LedColourType.None, true)
            {
                this.control = control;
            }

            protected override void Input(ValueEventArgs e)
            {
                control.HandleKvmConnections(e);
            }
        }

        /// <summary>
        /// One trigger per ExtSwitchingOption, registered under the owner's regularity and regular.
        /// Pressing it calls CallExternal for its option. The owner also drives its LED in
        /// UpdateTheExternalScreenLights and its validity in HandleKvmConnections.
        /// </summary>
        private class  ExternalSwitchFunction : TriggerSwitchAssignerFunction
        {
            private readonly KvmControl control;
            private readonly ExtSwitchingOption option;

            /// <summary>
            /// Button text for each option, looked up by the constructor. Every ExtSwitchingOption
            /// value needs an entry here, or building its switch throws KeyNotFoundException from
            /// the dictionary indexer.
            /// </summary>
            private static readonly Dictionary<ExtSwitchingOption, string[]> Legends 
                = new Dictionary<ExtSwitchingOption, string[]>
                {
                    {ExtSwitchingOption.UserPc1ToLeft, new[] {"PC1 Left"}},
                    {ExtSwitchingOption.UserPc1ToRight, new[] {"PC1 Right"}},
                    {ExtSwitchingOption.UserPc2ToLeft, new[] {"PC2 Left"}},
                    {ExtSwitchingOption.UserPc2ToRight, new[] {"PC2 Right"}},
                    {ExtSwitchingOption.AuxInputToLeft, new[] {"Aux Left"}},
                    {ExtSwitchingOption.AuxInputToRight, new[] {"Aux Right"}},
                    {ExtSwitchingOption.KeyboardAndMouseToUserPc1, new[] {"KB to PC1"}},
                };

            /// <summary>
            /// The function name is built from the option name. For example, UserPc1ToLeft gives
            /// "CallUserPc1ToLeft".
            /// </summary>
            public ExternalSwitchFunction(ExtSwitchingOption option, KvmControl control)
                : base($"Call{option}", control.regularity, control.regular, 0, null, null, LedStatus.On, LedColourType.None, null)
            {
                this.control = control;
                this.option = option;

                AddLegends(Legends[option]);
            }

            /// <summary>
            /// A press goes to CallExternal, where pressing the active option again clears it and
            /// pressing any other option selects it.
            /// </summary>
            protected override void TriggerInput()
            {
                control.CallExternal(option);
            }
        }

        /// <summary>
        /// Trigger that pulls one or both screens back to internal sources. Its name is "ReturnTo"
        /// plus the screen value. Pressing it calls ReturnToInternalScreen with that value.
        /// </summary>
        private class  InternalReturnFunction : TriggerSwitchAssignerFunction
        {
            private readonly KvmControl control;
            private readonly KvmInternalScreenType screen;

            public InternalReturnFunction(KvmInternalScreenType screen, KvmControl control) : base($"ReturnTo{screen}", control.regularity, control.regular, 0, null, null, LedStatus.On, LedColourType.None, null)
            {
                this.control = control;
                this.screen = screen;
            }

            protected override void TriggerInput()
            {
                control.ReturnToInternalScreen(screen);
            }
        }

        /// <summary>
        /// Fields which store the assigner regularity and regular this control is registered under.
        /// </summary>
        private readonly AssignerRegularity regularity;
        
        private readonly int regular;

        /// <summary>
        /// The local severity.
        /// </summary>
        private static readonly SeverityTraceSource severity = new SeverityTraceSource("KvmControl");

        /// <summary>
        /// The default internal screen selections.
        /// </summary>
        private const KvmVideoInputType DefaultLeftScreen = KvmVideoInputType.KvmComputer;

        /// <summary>
        /// These two values are also the only ones ReturnToBothInternalSources and UpdateTheKvm
        /// treat as internal sources. Changing either one changes which screen pairs count as
        /// valid.
        /// </summary>
        private const KvmVideoInputType DefaultRightScreen = KvmVideoInputType.Overlay;
        
        /// <summary>
        /// KVM console function for sending commands to the KVM.
        /// </summary>
        private KvmCommandFunction kvmCommandFunction;

        /// <summary>
        /// The current left screen selection.
        /// </summary>
        private KvmVideoInputType leftScreen;

        /// <summary>
        /// The current right screen selection 
        /// </summary>
        private KvmVideoInputType rightScreen = DefaultRightScreen;

        /// <summary>
        /// Currently active external select option, if any.
        /// </summary>
        private ExtSwitchingOption? externalOption;

        /// <summary>
        /// Cache of Assigner functions
        /// </summary>
        private readonly Dictionary<ExtSwitchingOption, ExternalSwitchFunction> externalFunctions
            = new Dictionary<ExtSwitchingOption, ExternalSwitchFunction>();

        /// <summary>
        /// Each value gets one ExternalSwitchFunction in the cache and needs a matching Legends
        /// entry. CallExternal maps six of them to a screen and source, while
        /// KeyboardAndMouseToUserPc1 leaves both screens internal.
        /// </summary>
        private enum ExtSwitchingOption
        {
            UserPc1ToLeft,
            UserPc1ToRight,
            UserPc2ToLeft,
            UserPc2ToRight,
            AuxInputToLeft,
            AuxInputToRight,
            KeyboardAndMouseToUserPc1,
        }
        
        /// <summary>
        /// Registers this control's functions for one regularity and regular, then sends the first
        /// command. externalFunctions must be filled by CopyOptionsIntoCache before
        /// HandleKvmConnections indexes it.
        /// </summary>
        public KvmControl(AssignerRegularity regularity, int regular)
        {
            this.regularity = regularity;
            this.regular = regular;

            CreateConnectionFunction();
            
            CopyOptionsIntoCache();
            
            CreateInternalReturnFunctionCaches();

            CreateCommandFunction();
            
            // Runs last because it reads kvmCommandFunction and externalFunctions, which the
            // earlier steps create. With leftScreen still unset, the first push hits the invalid
            // branch and sends TwoInternalInputs1AtLeft2AtRight.
            UpdateTheKvm();
        }

        /// <summary>
        /// Create the KVM control function to send commands to the KVM.
        /// </summary>
        private void CreateCommandFunction()
        {
            kvmCommandFunction = new KvmCommandFunction(regularity, regular);
        }

        /// <summary>
        /// Create the KVM connection function which connects to network.
        /// </summary>
        private void CreateConnectionFunction()
        {
            new KvmConnectionFunction(this, regularity, regular);
        }

        /// <summary>
        /// Handle KVM networked data and update internal values.
        /// </summary>
        /// <param name="value"></param>
        private void HandleKvmConnections(ValueEventArgs value)
        {
            // Anything other than a KvmDisplayConnections value is logged and ignored, so screens
            // and switch validity stay as they were.
            if (!(value is EnumValueEventArgs<KvmDisplayConnections> connections))
            {
                severity.TraceEvent(TraceEventType.Error, 0, "Expected a KvmDisplayConnections Enum");
                return;
            }

            severity.TraceInformation("Got value {0} from the KVM", connections.EnumValue);

            bool auxConnected = connections.EnumValue.HasFlag(KvmDisplayConnections.Aux);
            bool pc1Connected = connections.EnumValue.HasFlag(KvmDisplayConnections.User1);
            bool pc2Connected = connections.EnumValue.HasFlag(KvmDisplayConnections.User2);

            // The screens are only forced back when an external option is active and a lost source
            // is on screen. NamedSource4 is the aux input, NamedSource2 is PC1 and NamedSource3 is
            // PC2, as CallExternal assigns them. After one reset both screens hold internal
            // sources, so the later checks in the same call cannot match. At most one reset and
            // one command are sent per report.
            if (externalOption != null)
            {
                if (!auxConnected)
                {
                    //turn off if lost
                    if (leftScreen == KvmVideoInputType.NamedSource4 || rightScreen == KvmVideoInputType.NamedSource4)
                    {
                        externalOption = null;
                        ReturnToDefaultInternal();
                    }
                }
                if (!pc1Connected)
                {
                    if (leftScreen == KvmVideoInputType.NamedSource2 || rightScreen == KvmVideoInputType.NamedSource2)
                    {
                        externalOption = null;
                        ReturnToDefaultInternal();
                    }
                }

                if (!pc2Connected)
                {
                    if (leftScreen == KvmVideoInputType.NamedSource3 || rightScreen == KvmVideoInputType.NamedSource3)
                    {
                        externalOption = null;
                        ReturnToDefaultInternal();
                    }
                }
            }
            
            // Validity follows each source's connection flag, so switches for an unplugged source
            // cannot be used. KeyboardAndMouseToUserPc1 is not changed here.
            externalFunctions[ExtSwitchingOption.UserPc1ToLeft].SetValidity(pc1Connected);
            externalFunctions[ExtSwitchingOption.UserPc1ToRight].SetValidity(pc1Connected);

            externalFunctions[ExtSwitchingOption.UserPc2ToLeft].SetValidity(pc2Connected);
            externalFunctions[ExtSwitchingOption.UserPc2ToRight].SetValidity(pc2Connected);

            externalFunctions[ExtSwitchingOption.AuxInputToLeft].SetValidity(auxConnected);
            externalFunctions[ExtSwitchingOption.AuxInputToRight].SetValidity(auxConnected);
        }

        /// <summary>
        /// Add all the screen and external input function to handle.
        /// </summary>
        private void CopyOptionsIntoCache()
        {
            // Builds one switch per enum value. Dictionary.Add throws on a duplicate key, so this
            // must run only once per control.
            foreach (ExtSwitchingOption option in Enum.GetValues(typeof(ExtSwitchingOption)))
            {
                externalFunctions.Add(option, new ExternalSwitchFunction(option, this));
            }
        }

        /// <summary>
        /// Create the internal screen switching cache of internal input function which can pull you views back to the internal screens.
        /// </summary>
        private void CreateInternalReturnFunctionCaches()
        {
            // One return trigger is created for every KvmInternalScreenType value, Neither
            // included. No reference is kept here, and presses reach ReturnToInternalScreen
            // through the trigger's own reference to this control.
            foreach (KvmInternalScreenType screen in Enum.GetValues(typeof(KvmInternalScreenType)))
            {
                new InternalReturnFunction(screen, this);
            }
        }

        /// <summary>
        /// Return both screens to the default options
        /// </summary>
        private void ReturnToDefaultInternal()
        {
            severity.TraceEvent(TraceEventType.Information, 0, "ReturnToDefaultInternalAction: Returning to two internal screens.");
            // Unlike ReturnToBothInternalSources, this always restores the fixed layout,
            // KvmComputer on the left and Overlay on the right. It also pushes the result at once.
            leftScreen = DefaultLeftScreen;
            rightScreen = DefaultRightScreen;
            externalOption = null;
            UpdateTheKvm();
        }
        
        /// <summary>
        /// Update the KVM / display output function with the current screen statuses.
        /// </summary>
        private void UpdateTheKvm()
        {
            severity.TraceEvent(TraceEventType.Information, 0, "UpdateTheKvm: Screens: [L:{0}] | [R:{1}]", leftScreen, rightScreen);

            // If no pair below matches, this starting value is what gets sent.
            KvmFunctions function = KvmFunctions.TwoInternalInputs1AtLeft2AtRight;

            // Every pair maps to exactly one KvmFunctions value. Any pair not listed, such as both
            // screens on the same source or two external sources, is logged and sent as
            // TwoInternalInputs1AtLeft2AtRight.
            if (leftScreen == KvmVideoInputType.KvmComputer && rightScreen == KvmVideoInputType.Overlay)
            {
                // With both screens internal, the keyboard-and-mouse option alone chooses a
                // different command, so the same screen pair can produce two commands.
                if (externalOption != null && externalOption.Value == ExtSwitchingOption.KeyboardAndMouseToUserPc1)
                {
                    function = KvmFunctions.InternalInputToOneAndExtInputToTwo;
                }
                else
                {
                    function = KvmFunctions.TwoInternalInputs1AtLeft2AtRight;
                }
            }
            else if (leftScreen == KvmVideoInputType.KvmComputer && rightScreen == KvmVideoInputType.NamedSource4)
            {
                function = KvmFunctions.InternalToLeftAndExt1ToRight;
            }
            else if (leftScreen == KvmVideoInputType.KvmComputer && rightScreen == KvmVideoInputType.NamedSource2)
            {
                function = KvmFunctions.InternalToLeftAndUser1ToRight;
            }
            else if (leftScreen == KvmVideoInputType.KvmComputer && rightScreen == KvmVideoInputType.NamedSource3)
            {
                function = KvmFunctions.InternalToLeftAndUser2ToRight;
            }
            else if (leftScreen == KvmVideoInputType.Overlay && rightScreen == KvmVideoInputType.KvmComputer)
            {
                // Same rule as the unswapped layout: the keyboard-and-mouse option chooses the
                // mixed command, and otherwise the swapped two-internal command is sent.
                if (externalOption != null && externalOption.Value == ExtSwitchingOption.KeyboardAndMouseToUserPc1)
                {
                    function = KvmFunctions.InternalInputToTwoAndExtInputToOne;
                }
                else
                {
                    function = KvmFunctions.TwoInternalInputs1AtRight2AtLeft;
                }
            }
            else if (leftScreen == KvmVideoInputType.Overlay && rightScreen == KvmVideoInputType.NamedSource4)
            {
                function = KvmFunctions.Ext1InputToOneAndOtherInternalToTwo;
            }
            else if (leftScreen == KvmVideoInputType.Overlay && rightScreen == KvmVideoInputType.NamedSource2)
            {
                function = KvmFunctions.User1ToLeftAndOtherInternalToRight;
            }
            else if (leftScreen == KvmVideoInputType.Overlay && rightScreen == KvmVideoInputType.NamedSource3)
            {
                function = KvmFunctions.User2ToLeftAndOtherInternalToRight;
            }
            else if (leftScreen == KvmVideoInputType.NamedSource4 && rightScreen == KvmVideoInputType.KvmComputer)
            {
                function = KvmFunctions.Ext1ToLeftAndOtherInternalToRight;
            }
            else if (leftScreen == KvmVideoInputType.NamedSource2 && rightScreen == KvmVideoInputType.KvmComputer)
            {
                function = KvmFunctions.User1ToLeftAndInternalToRight;
            }
            else if (leftScreen == KvmVideoInputType.NamedSource3 && rightScreen == KvmVideoInputType.KvmComputer)
            {
                function = KvmFunctions.User2ToLeftAndInternalToRight;
            }
            else if (leftScreen == KvmVideoInputType.NamedSource4 && rightScreen == KvmVideoInputType.Overlay)
            {
                function = KvmFunctions.Ext1ToLeftAndInternalToRight;
            }
            else if (leftScreen == KvmVideoInputType.NamedSource2 && rightScreen == KvmVideoInputType.Overlay)
            {
                function = KvmFunctions.User1ToLeftAndOtherExtToRight;
            }
            else if (leftScreen == KvmVideoInputType.NamedSource3 && rightScreen == KvmVideoInputType.Overlay)
            {
                function = KvmFunctions.User2ToLeftAndOtherExtToRight;
            }
            else
            {
                severity.TraceEvent(TraceEventType.Error, 0, "UpdateTheKvm: Invalid screen selections: [L:{0}] | [R:{1}]", leftScreen, rightScreen);
            }

            severity.TraceEvent(TraceEventType.Information, 0, "UpdateTheKvm: Sending Value {0} to the KVM.", function);
            // The command is sent even after an invalid pair, so the KVM always receives
            // TwoInternalInputs1AtLeft2AtRight
            // rather than a stale function.
            kvmCommandFunction.SendToDisplays(new EnumValueEventArgs<KvmFunctions>(function));
            UpdateTheExternalScreenLights();
        }

        /// <summary>
        /// Update the external connected input device LED indicators with the current screen statuses.
        /// </summary>
        private void UpdateTheExternalScreenLights()
        {
            severity.TraceEvent(TraceEventType.Information, 0, "UpdateTheExternalScreenLights: Option: [{0}]", externalOption);

            // Every external switch LED is rewritten on each update, so switches that are not the
            // active option are always turned Off.
            foreach (KeyValuePair<ExtSwitchingOption, ExternalSwitchFunction> option in externalFunctions)
            {
                LedValueEventArgs value = LedValueEventArgs.Off;

                // The active option's LED is On when its screen really shows its source, or always
                // for KeyboardAndMouseToUserPc1. Otherwise it flashes. For example, with
                // AuxInputToLeft active and leftScreen at NamedSource4, the LED is On.
                if (externalOption != null && option.Key == externalOption.Value)
                {
                    if ((externalOption == ExtSwitchingOption.AuxInputToLeft && leftScreen == KvmVideoInputType.NamedSource4)
                        || (externalOption == ExtSwitchingOption.AuxInputToRight && rightScreen == KvmVideoInputType.NamedSource4)
                        || (externalOption == ExtSwitchingOption.KeyboardAndMouseToUserPc1)
                        || (externalOption == ExtSwitchingOption.UserPc1ToLeft && leftScreen == KvmVideoInputType.NamedSource2)
                        || (externalOption == ExtSwitchingOption.UserPc1ToRight && rightScreen == KvmVideoInputType.NamedSource2)
                        || (externalOption == ExtSwitchingOption.UserPc2ToLeft && leftScreen == KvmVideoInputType.NamedSource3)
                        || (externalOption == ExtSwitchingOption.UserPc2ToRight && rightScreen == KvmVideoInputType.NamedSource3))
                    {
                        value = LedValueEventArgs.On;
                    }
                    else
                    {
                        value = LedValueEventArgs.Flash;
                    }
                    
                }

                severity.TraceEvent(TraceEventType.Information, 0, "UpdateTheExternalScreenLights: Updating function for option {0} with value {1}", option.Key, value.LedStatus);
                option.Value.SendToDisplays(value);
            }
        }

        /// <summary>
        /// Return the screens to both internal sources, keeping a screen that already shows one.
        /// </summary>
        private void ReturnToBothInternalSources()
        {
            // Keeps whichever screen already shows an internal source and puts the other internal
            // source on the other screen. This preserves a swapped layout. For example, left
            // NamedSource2 and right KvmComputer fail the first two tests and match the third,
            // giving Overlay on the left and KvmComputer on the right. Nothing is pushed here, so
            // callers must call UpdateTheKvm afterwards.
            if (leftScreen == DefaultLeftScreen)
            {
                rightScreen = DefaultRightScreen;
            }
            else if (leftScreen == DefaultRightScreen)
            {
                rightScreen = DefaultLeftScreen;
            }
            else if (rightScreen == DefaultLeftScreen)
            {
                leftScreen = DefaultRightScreen;
            }
            else if (rightScreen == DefaultRightScreen)
            {
                leftScreen = DefaultLeftScreen;
            }
            else
            {
                // Neither screen held an internal source, so the fixed default layout is used and
                // the case is logged.
                leftScreen = DefaultLeftScreen;
                rightScreen = DefaultRightScreen;
                severity.TraceEvent(TraceEventType.Error, 0, "ReturnToBothInternalSources: No screen was internal when returning to internal screens so using defaults.");
            }
        }

        /// <summary>
        /// Handle the selection of external switching option.
        /// </summary>
        /// <param name="option">External option which was selected</param>
        private void CallExternal(ExtSwitchingOption option)
        {
            severity.TraceEvent(TraceEventType.Information, 0, "CallExternal: Called with option {0}", option);
            
            // Pressing the already active option toggles it off. The screens go back to internal
            // sources but keep their current left/right layout.
            if (externalOption != null && externalOption.Value == option)
            {
                severity.TraceEvent(TraceEventType.Information, 0, "CallExternal: Clearing external option from option {0}", option);
                externalOption = null;
                ReturnToBothInternalSources();
            }
            else
            {
                severity.TraceEvent(TraceEventType.Information, 0, "CallExternal: Setting external option to {0}.", option);
                externalOption = option;
                // The previous external source is cleared first, so at most one screen shows an
                // external source. The switch then overwrites one side. For example, from
                // Overlay/KvmComputer, UserPc1ToRight gives Overlay/KvmComputer and then
                // Overlay/NamedSource2, which UpdateTheKvm sends as
                // User1ToLeftAndOtherInternalToRight.
                ReturnToBothInternalSources();
                switch (option)
                {
                    // Both screens stay on internal sources, and UpdateTheKvm picks the
                    // keyboard-and-mouse command from externalOption alone.
                    case ExtSwitchingOption.KeyboardAndMouseToUserPc1:
                        break;
                    case ExtSwitchingOption.AuxInputToLeft: 
                        
                        leftScreen = KvmVideoInputType.NamedSource4;
                        break;
                    case ExtSwitchingOption.AuxInputToRight:

                        rightScreen = KvmVideoInputType.NamedSource4;
                        break;
                    case ExtSwitchingOption.UserPc1ToLeft: 
                        
                        leftScreen = KvmVideoInputType.NamedSource2;
                        break;
                    case ExtSwitchingOption.UserPc1ToRight: 
                        
                        rightScreen = KvmVideoInputType.NamedSource2;
                        break;
                    case ExtSwitchingOption.UserPc2ToLeft: 
                        
                        leftScreen = KvmVideoInputType.NamedSource3;
                        break;
                    case ExtSwitchingOption.UserPc2ToRight:
                        rightScreen = KvmVideoInputType.NamedSource3;
                        break;
                    default:
                        break;
                }
            }

            UpdateTheKvm();
        }

        /// <summary>
        /// Handle the selection of internal switching option.
        /// </summary>
        /// <param name="screen">The return to internal screen option which was selected</param>
        private void ReturnToInternalScreen(KvmInternalScreenType screen)
        {
            // Both resets itself through ReturnToDefaultInternal. Internal1 and Internal3 reset
            // only the left or right screen and fall through to the single push at the end.
            switch (screen)
            {
                // Neither changes nothing and sends no command.
                case KvmInternalScreenType.Neither:
                    return;
                case KvmInternalScreenType.Both:
                    ReturnToDefaultInternal();
                    return;
                case KvmInternalScreenType.Internal1:
                    severity.TraceEvent(TraceEventType.Information, 0, "ReturnToInternalScreen: Returning to internal1 screen.");
                    leftScreen = DefaultLeftScreen;
                    // The external option is cleared only if it targeted the screen just reset. An
                    // option on the other side, or KeyboardAndMouseToUserPc1, stays active, and
                    // its LED is recomputed by the push below.
                    if (externalOption == ExtSwitchingOption.AuxInputToLeft
                        || externalOption == ExtSwitchingOption.UserPc1ToLeft
                        || externalOption == ExtSwitchingOption.UserPc2ToLeft)
                    {
                        externalOption = null;
                    }
                    break;
                case KvmInternalScreenType.Internal3:
                    severity.TraceEvent(TraceEventType.Information, 0, "ReturnToInternalScreen: Returning to internal3 screen.");
                    rightScreen = DefaultRightScreen;
                    if (externalOption == ExtSwitchingOption.AuxInputToRight
                        || externalOption == ExtSwitchingOption.UserPc1ToRight
                        || externalOption == ExtSwitchingOption.UserPc2ToRight)
                    {
                        externalOption = null;
                    }
                    break;
                default:
                    break;
            }

            // Reached by Internal1, Internal3 and any other value, so those cases always resend
            // the command and the LEDs.
            UpdateTheKvm();
        }
        
        #region Test Methods

        /// <summary>
        /// Prints the stored screen state and the last command value held by the command function.
        /// It is called by the manager's console commands.
        /// </summary>
        public void PrintStatus(string prefix)
        {
            Console.WriteLine("{0}Regularity: {1} Regular: {2}", prefix, regularity, regular);

            Console.WriteLine("{0}Left Screen: {1}", prefix, leftScreen);
            Console.WriteLine("{0}Right Screen: {1}", prefix, rightScreen);

            Console.WriteLine("{0}External Switching Option: {1}", prefix, externalOption != null ? externalOption.ToString() : "None selected.");

            Console.WriteLine("{0}Last Sent KVM Function: {1}", prefix, kvmCommandFunction.LastDisplayedValue);
        }
        

        #endregion
    }
}
