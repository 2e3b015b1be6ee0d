/*
 * Builds the setup page of the front-panel screen menu as three enum-valued functions, one per
 * menu level. Each level is a ScreenPageMenuEnumGenericFunction, and each is filled with one
 * EnumToSwitch per enum member. The constructor creates all three functions and their switches
 * first, then hands the finished instance to a SetupMenuItemDisabler. The setup-level and
 * options-level functions are kept in fields so callers can change the current item and the
 * allowed setup items, and can listen for changes to that set. The routing-level function lives
 * only inside its creating method. Every switch is tied to its parent function by that function's
 * assigner id and placed at ConsoleLeft1.
 */
namespace PRIRORA.BroadcastSetupMenu.ScreenPageMenu
{
    using System;
    using System.Collections.Generic;
    using FrontPanel.Shared.ScreenPageMenu;
    using NetworkTypes;
    using SetupMenu.ViewModels.Broadcast;

    /// <summary>
    /// Derives from ScreenPageMenuSetup and passes itself as the last argument to each function it
    /// creates, so all three level functions are built against this instance.
    /// </summary>
    internal class SetupMenuScreenPageMenuSetup : ScreenPageMenuSetup
    {
        /// <summary>
        /// Setup-level function, defaulting to Options. It backs SetCurrentSetupItem, the add and
        /// remove methods for allowed items, and AllowedSetupItemsChangedEvent. It is assigned in
        /// CreateSetupMenuSwitchFunctions, so it stays null until the constructor's CreateFunctions
        /// call has run.
        /// </summary>
        private ScreenPageMenuEnumGenericFunction<ScreenPageMenuSetupItem> m_setupItemFunction;
        /// <summary>
        /// Options-level function, defaulting to Console; among the public members, only
        /// SetCurrentSetupOptionsItem uses it.
        /// </summary>
        private ScreenPageMenuEnumGenericFunction<ScreenPageMenuSetupOptionsItem> m_optionsfunction;
        
        public SetupMenuScreenPageMenuSetup()
        {
            // Must run first, because the event accessors and setter methods all dereference the
            // function fields. Running it first also means every function and switch exists before
            // the disabler on the next line receives this instance.
            CreateFunctions();
            // Created last, after all functions and switches have been constructed, so the
            // disabler is handed an instance whose fields are already set.
            MenuItemsDisabler = new SetupMenuItemDisabler(this);
        }

        /// <summary>
        /// The explicit accessors store no handlers here. Each handler is attached directly to the
        /// setup-level function's AllowedChangedEvent, so that function decides when the event
        /// fires and with what set. Unsubscribing must pass the same delegate instance that was
        /// added.
        /// </summary>
        public event EventHandler<EnumHashSetEventArgs<ScreenPageMenuSetupItem>> AllowedSetupItemsChangedEvent
        {
            add { m_setupItemFunction.AllowedChangedEvent += value; }
            remove { m_setupItemFunction.AllowedChangedEvent -= value; }
        }

        /// <summary>
        /// Assigned once in the constructor; the private setter keeps outside code from replacing
        /// it.
        /// </summary>
        public SetupMenuItemDisabler MenuItemsDisabler { get; private set; }

        /// <summary>
        /// Wraps the item in EnumValueEventArgs and hands it to the setup-level function's
        /// SetValue. Whether items outside the allowed set are accepted is decided by that
        /// function, not here.
        /// </summary>
        public void SetCurrentSetupItem(ScreenPageMenuSetupItem item)
        {
            m_setupItemFunction.SetValue(new EnumValueEventArgs<ScreenPageMenuSetupItem>(item));
        }

        /// <summary>
        /// Takes the same path as SetCurrentSetupItem, but for the options level. There is no
        /// matching setter for the routing level, whose function is not kept in a field.
        /// </summary>
        public void SetCurrentSetupOptionsItem(ScreenPageMenuSetupOptionsItem item)
        {
            m_optionsfunction.SetValue(new EnumValueEventArgs<ScreenPageMenuSetupOptionsItem>(item));
        }

        /// <summary>
        /// Forwards the items to the setup-level function's allowed set, which is the same function
        /// that AllowedSetupItemsChangedEvent subscribers are attached to.
        /// </summary>
        public void AddSetupLevelItems(IEnumerable<ScreenPageMenuSetupItem> items)
        {
            m_setupItemFunction.AddAllowedEnumValues(items);
        }

        /// <summary>
        /// Counterpart of AddSetupLevelItems; RemoveAllowedEnumValues decides how items that are
        /// not currently allowed are treated.
        /// </summary>
        public void RemoveSetupLevelItems(IEnumerable<ScreenPageMenuSetupItem> items)
        {
            m_setupItemFunction.RemoveAllowedEnumValues(items);
        }

        /// <summary>
        /// Returns true for every input without reading args.
        /// </summary>
        public override bool UserInput(NetworkTypes.ValueEventArgs args)
        {
            return true;
        }

        /// <summary>
        /// The order of these calls sets the order in which the level functions and their switches
        /// are constructed. The first two calls assign the fields that the public members rely on.
        /// </summary>
        private void CreateFunctions()
        {
            CreateSetupMenuSwitchFunctions();
            CreateSetupOptionsSwitchFunctions();
            CreateSetupRoutingSwitchFunctions();
        }

        /// <summary>
        /// Builds the setup level: one function with a single short label and default item Options,
        /// then fourteen switches, one per setup item. Each switch id is "ScreenPageSetupItem."
        /// followed by the enum member name.
        /// </summary>
        private void CreateSetupMenuSwitchFunctions()
        {
            // The arguments are the function name, Static regularity, two zero values, a label
            // array, the default item and then this. The name matches the prefix of every switch
            // id below. Those ids are plain string literals, so renaming an enum member does not
            // update them.
            m_setupItemFunction = new ScreenPageMenuEnumGenericFunction<ScreenPageMenuSetupItem>(
                "ScreenPageSetupItem",
                NetworkTypes.AssignerRegularity.Static,
                0,
                0,
                new[] { "Setp" },
                ScreenPageMenuSetupItem.Options,
                this);

            // Each switch takes the parent function's assigner id, its own string id, a short
            // label followed by a long label, the enum value it selects, and its console location.
            // Adding a setup item means adding another block of this shape that uses the same
            // function id.
            var optionsSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.Options",
                new[] { "Opts", "Options" },
                ScreenPageMenuSetupItem.Options,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var consoleConfigSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.ConsoleConfiguration",
                new[] { "Cfig", "Console Configuration" },
                ScreenPageMenuSetupItem.ConsoleConfiguration,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var mbConfigSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.MeterBridgeConfiguration",
                new[] { "Mbcf", "MeterBridge Configuration" },
                ScreenPageMenuSetupItem.MeterBridgeConfiguration,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var accessConSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.AccessControl",
                new[] { "Accc", "Access Control" },
                ScreenPageMenuSetupItem.AccessControl,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var showFilesSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.Showfiles",
                new[] { "Show", "Showfiles" },
                ScreenPageMenuSetupItem.Showfiles,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            // The short label here is two characters, unlike the four-character short labels of
            // most neighbouring switches.
            var layerManagerSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.LayerManager",
                new[] { "LM", "Layer Manager" },
                ScreenPageMenuSetupItem.LayerManager,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var IOSetupSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.IOSetup",
                new[] { "IOSt", "I/O Setup" },
                ScreenPageMenuSetupItem.IOSetup,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var IOManagementSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.IOManagement",
                new[] { "IOMg", "I/O Management" },
                ScreenPageMenuSetupItem.IOManagement,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var pathliveSetupSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.PathLiveSetup",
                new[] { "PL", "Path Live Setup" },
                ScreenPageMenuSetupItem.PathLiveSetup,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var routingSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.Routing",
                new[] { "Rte", "Routing" },
                ScreenPageMenuSetupItem.Routing,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var eventSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.EventManager",
                new[] { "Evnt", "Event Manager" },
                ScreenPageMenuSetupItem.EventManager,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var presetsSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.Presets",
                new[] { "Prst", "Presets" },
                ScreenPageMenuSetupItem.Presets,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var signalSwitchersSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.SignalSwitchers",
                new[] { "Swch", "Signal Switchers" },
                ScreenPageMenuSetupItem.SignalSwitchers,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            // Last setup-level switch. Its id ends in the enum member name MixPass, while its long
            // label reads Mix Pass Manager.
            var mpssSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupItem>(
                m_setupItemFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupItem.MixPass",
                new[] { "MPss", "Mix Pass Manager" },
                ScreenPageMenuSetupItem.MixPass,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);
        }

        /// <summary>
        /// Builds the options level the same way: a function defaulting to Console and thirteen
        /// switches, all placed at ConsoleLeft1.
        /// </summary>
        private void CreateSetupOptionsSwitchFunctions()
        {
            // Uses the same argument pattern as the setup-level function, with its own name and
            // label. The result is stored in m_optionsfunction so SetCurrentSetupOptionsItem can
            // reach it.
            m_optionsfunction = new ScreenPageMenuEnumGenericFunction<ScreenPageMenuSetupOptionsItem>(
                "ScreenPageSetupOptionsItem",
                NetworkTypes.AssignerRegularity.Static,
                0,
                0,
                new[] { "StOp" },
                ScreenPageMenuSetupOptionsItem.Console,
                this);

            var consoleSwitchSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.Console",
                new[] { "Cnsl", "Console" },
                ScreenPageMenuSetupOptionsItem.Console,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var systemSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.System",
                new[] { "Syst", "System" },
                ScreenPageMenuSetupOptionsItem.System,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            // User here and Path below each pass a single label instead of a short and long pair,
            // so callers cannot assume the label array always has two entries.
            var userSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.User",
                new[] { "User" },
                ScreenPageMenuSetupOptionsItem.User,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var pathSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.Path",
                new[] { "Path" },
                ScreenPageMenuSetupOptionsItem.Path,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var metersSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.Meters",
                new[] { "Mets", "Meters" },
                ScreenPageMenuSetupOptionsItem.Meters,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var networkSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.Network",
                new[] { "Ntwk", "Network" },
                ScreenPageMenuSetupOptionsItem.Network,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            // The id suffix SurfaceToEngine matches the enum member even though the long label is
            // worded differently, so any lookup by id should follow the enum name.
            var surEngineFollowSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.SurfaceToEngine",
                new[] { "SuEn", "Surface to Engine Config" },
                ScreenPageMenuSetupOptionsItem.SurfaceToEngine,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var externalCommSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.ExternalCommunication",
                new[] { "ExCm", "External Communication" },
                ScreenPageMenuSetupOptionsItem.ExternalCommunication,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var monitoringSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.Monitoring",
                new[] { "Mntr", "Monitoring" },
                ScreenPageMenuSetupOptionsItem.Monitoring,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            var surfaceSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
                m_optionsfunction.GenericAssignerFunction.Id,
                "ScreenPageSetupOptionsItem.Surface",
                new[] { "Srfc", "Surface" },
                ScreenPageMenuSetupOptionsItem.Surface,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

          // The id suffix PA is the enum member name itself, keeping the prefix-plus-member
          // pattern used by every other id in this method.
          var productionAutomationSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
              m_optionsfunction.GenericAssignerFunction.Id,
              "ScreenPageSetupOptionsItem.PA",
              new[] { "PA", "Production Automation" },
              ScreenPageMenuSetupOptionsItem.PA,
              NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

          var DAWSetupSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
              m_optionsfunction.GenericAssignerFunction.Id,
              "ScreenPageSetupOptionsItem.DAW",
              new[] { "DAW", "DAW Setup" },
              ScreenPageMenuSetupOptionsItem.DAW,
              NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

          // Last options-level switch; the Console default set on the function above is unaffected
          // by the order in which switches are created here.
          var automationSetupSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupOptionsItem>(
              m_optionsfunction.GenericAssignerFunction.Id,
              "ScreenPageSetupOptionsItem.Automation",
              new[] { "Auto", "Automation" },
              ScreenPageMenuSetupOptionsItem.Automation,
              NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);
        }

        /// <summary>
        /// Builds the routing level: a function defaulting to SystemRouting, with two switches. The
        /// function is held only in a local, so this class offers no member to read or set its
        /// current value later.
        /// </summary>
        private void CreateSetupRoutingSwitchFunctions()
        {
            var setupRoutingFunction = new ScreenPageMenuEnumGenericFunction<ScreenPageMenuSetupRoutingItem>(
                "ScreenPageSetupRoutingItem",
                NetworkTypes.AssignerRegularity.Static,
                0,
                0,
                new[] { "StRt" },
                ScreenPageMenuSetupRoutingItem.SystemRouting,
                this);

            // Its long label, Routing, is the same text as the long label of the setup-level
            // Routing switch. The two are told apart by their string ids and their parent function
            // ids.
            var systemRoutingSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupRoutingItem>(
                setupRoutingFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupRoutingItem.SystemRouting",
                new[] { "Rout", "Routing" },
                ScreenPageMenuSetupRoutingItem.SystemRouting,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);

            // The second and last routing-level switch, using the same parent id as the one above,
            // so both select values of the same routing function.
            var patchManagerSwitch = new AssignerLib.EnumToSwitch<ScreenPageMenuSetupRoutingItem>(
                setupRoutingFunction.GenericAssignerFunction.Id,
                "ScreenPageSetupRoutingItem.PatchManager",
                new[] { "Ptch", "Patch" },
                ScreenPageMenuSetupRoutingItem.PatchManager,
                NetworkTypes.AssignerFunctionLocation.ConsoleLeft1);
        }
    }
}
