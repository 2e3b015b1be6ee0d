/*
 * Builds the assigner functions behind the screen-view menu once, at construction, and passes
 * root-menu choices on to the application view controller. The constructor stores the controller
 * and then runs four creation steps. The first makes one enum-valued root function with five
 * EnumToSwitch entries bound to it. The others make AndSwitchFunction objects for the setup pages,
 * the setup option pages and the routing pages, each naming the menu items along its path. Only
 * the root function is kept in a field: UserInput sends root-item enum events to LoadSymbol, and
 * SaveConfig writes a chosen root item back into that function.
 */
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared.ScreenPageMenu;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ApplicationViewController.AssignerFunctions
{
    public class ApplicationViewMenuFunctions : ScreenPageMenuSetup
    {
        /// <summary>
        /// The only created function this class keeps a reference to, because UserInput and
        /// SaveConfig act on the root menu value. It is assigned in CreateRootItems, which the
        /// constructor runs, so it is non-null for every call made after construction.
        /// </summary>
        private ScreenPageMenuEnumGenericFunction<ScreenViewMenuRootItem> rootItemFunction;

        /// <summary>
        /// Target of root-menu selections in UserInput; readonly and set only by the constructor.
        /// </summary>
        private readonly ApplicationViewController applicationViewController;

        /// <summary>
        /// The controller must be supplied here because no other member assigns it. All menu
        /// functions are created inside the constructor, so each new instance builds a complete set
        /// again.
        /// </summary>
        public ApplicationViewMenuFunctions(ApplicationViewController avc)
        {
            // Assigned before CreateFunctions so the field already holds the controller by the
            // time `this` is handed to the root function's constructor in CreateRootItems.
            applicationViewController = avc;
            // The single creation pass. After this returns, rootItemFunction is set and all setup,
            // options and routing functions have been constructed.
            CreateFunctions();
        }
        /// <summary>
        /// Runs the four creation steps in a fixed order. Only CreateRootItems touches instance
        /// state; the other three are static and build objects from literal ids alone.
        /// </summary>
        private void CreateFunctions()
        {
            // Runs first so the root function and its "ScreenPageRootItem.*" switches exist before
            // the later steps create functions that name "ScreenPageRootItem.Setup" in their id
            // chains.
            CreateRootItems();
            CreateSetupItems();
            CreateSetupOptionsItems();
            CreateRoutingItems();
        }

        /// <summary>
        /// Creates the root-level enum function and five EnumToSwitch entries, one for each root
        /// menu choice. Each entry is tied to the function through its Id.
        /// </summary>
        private void CreateRootItems()
        {
            // Root function for the menu, with the id "ScreenPageRootItem" and a starting value of
            // ScreenViewMenuRootItem.Root. Passing `this` hands the owning setup object to the
            // function; UserInput on this class is where enum value events from the root menu are
            // handled.
            rootItemFunction = new ScreenPageMenuEnumGenericFunction<ScreenViewMenuRootItem>("ScreenPageRootItem", AssignerRegularity.Supplied, 0, 0, new[] { "Root" }, ScreenViewMenuRootItem.Root, this);

            // Each EnumToSwitch takes the root function's Id as its first argument, so
            // rootItemFunction must already be assigned on the line above. The entry's own id is
            // the root id plus a dot and the item name, and it maps to one enum value. The label
            // array holds a short form and a long form. The objects are not stored; each
            // constructor call is the whole effect of its line.
            new EnumToSwitch<ScreenViewMenuRootItem>(rootItemFunction.GenericAssignerFunction.Id, "ScreenPageRootItem.ChannelView", new[] { "Chan", "Channel View" }, ScreenViewMenuRootItem.ChannelView, AssignerFunctionLocation.ScreenView, null, null, true, false);
            // This id string, "ScreenPageRootItem.Setup", is the same literal that every setup,
            // options and routing chain below uses as its first NetworkFunctionId. Renaming it
            // here without renaming it there would break that match. Both sides use
            // AssignerFunctionLocation.ScreenView.
            new EnumToSwitch<ScreenViewMenuRootItem>(rootItemFunction.GenericAssignerFunction.Id, "ScreenPageRootItem.Setup", new[] { "Set", "Setup" }, ScreenViewMenuRootItem.Setup, AssignerFunctionLocation.ScreenView, null, null, true, false);
            new EnumToSwitch<ScreenViewMenuRootItem>(rootItemFunction.GenericAssignerFunction.Id, "ScreenPageRootItem.Automation", new[] { "Auto", "Automation" }, ScreenViewMenuRootItem.Automation, AssignerFunctionLocation.ScreenView, null, null, true, false);
            new EnumToSwitch<ScreenViewMenuRootItem>(rootItemFunction.GenericAssignerFunction.Id, "ScreenPageRootItem.Overview", new[] { "Over", "Overview" }, ScreenViewMenuRootItem.Overview, AssignerFunctionLocation.ScreenView, null, null, true, false);
            // Fifth and last root entry. Together with Root, the initial value of the function,
            // these are the ScreenViewMenuRootItem values this file uses.
            new EnumToSwitch<ScreenViewMenuRootItem>(rootItemFunction.GenericAssignerFunction.Id, "ScreenPageRootItem.Effects", new[] { "FX", "Effects" }, ScreenViewMenuRootItem.Effects, AssignerFunctionLocation.ScreenView, null, null, true, false);
        }

        /// <summary>
        /// Static: it makes eleven AndSwitchFunction objects, one per setup page. Each uses a
        /// two-entry chain: first the root Setup item at location ScreenView, then one
        /// "ScreenPageSetupItem.*" id at location ScreenViewSetup. Every call passes the same
        /// trailing arguments, including LedColourType.OffWhite.
        /// </summary>
        private static void CreateSetupItems()
        {
            // The function id uses the "ScreenPageFullSetupItem." prefix, while the second chain
            // entry uses "ScreenPageSetupItem." with the same suffix. Adding a setup page means
            // keeping both names in step, as every entry in this method does.
            new AndSwitchFunction("ScreenPageFullSetupItem.ConsoleConfiguration", AssignerRegularity.Supplied, 0, 0, new[] { "Cfig", "Console Configuration" },
                                          new[]
                                              {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.ConsoleConfiguration", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                          false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupItem.MeterBridgeConfiguration", AssignerRegularity.Supplied, 0, 0, new[] { "Mbcf", "MeterBridge Configuration" },
                                          new[]
                                              {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.MeterBridgeConfiguration", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                          false, false, LedColourType.OffWhite, false, null, null);

            // Same two-entry pattern. Only the id, the labels and the second chain entry change
            // from one call to the next.
            new AndSwitchFunction("ScreenPageFullSetupItem.AccessControl", AssignerRegularity.Supplied, 0, 0, new[] { "Accc", "Access Control" },
                                          new[]
                                              {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.AccessControl", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                          false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupItem.LayerManager", AssignerRegularity.Supplied, 0, 0, new[] { "LM", "Layer Manager" },
                                          new[]
                                              {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.LayerManager", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                          false, false, LedColourType.OffWhite, false, null, null);

            // From here on the calls keep the same arguments and differ only in indentation.
            new AndSwitchFunction("ScreenPageFullSetupItem.IOSetup", AssignerRegularity.Supplied, 0, 0, new[] { "IOSt", "I/O Setup" },
                                  new[]
                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.IOSetup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupItem.IOManagement", AssignerRegularity.Supplied, 0, 0, new[] { "IOMg", "I/O Management" },
                                  new[]
                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.IOManagement", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupItem.PathLiveSetup", AssignerRegularity.Supplied, 0, 0, new[] { "PL", "Path Live Setup" },
                                  new[]
                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.PathLiveSetup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupItem.EventManager", AssignerRegularity.Supplied, 0, 0, new[] { "Evnt", "Event Manager" },
                                  new[]
                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.EventManager", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                  false, false, LedColourType.OffWhite, false, null, null);

            // The id suffix MixPass and the long label "Mix Pass Manager" differ in wording. The
            // chain refers to the item by the suffix, not by the label.
            new AndSwitchFunction("ScreenPageFullSetupItem.MixPass", AssignerRegularity.Supplied, 0, 0, new[] { "MPass", "Mix Pass Manager" },
                                  new[]
                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.MixPass", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupItem.Showfiles", AssignerRegularity.Supplied, 0, 0, new[] { "Show", "Showfiles" },
                                  new[]
                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Showfiles", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                  false, false, LedColourType.OffWhite, false, null, null);

            // Last setup page in this method. The routing pages share the
            // "ScreenPageFullSetupItem." id prefix but are created in CreateRoutingItems, because
            // their chains have three entries.
            new AndSwitchFunction("ScreenPageFullSetupItem.Presets", AssignerRegularity.Supplied, 0, 0, new[] { "Prst", "Presets" },
                                  new[]
                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Presets", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                  false, false, LedColourType.OffWhite, false, null, null);
        }

        /// <summary>
        /// Static: it makes thirteen AndSwitchFunction objects for the Options sub-menu of Setup.
        /// Each chain has three entries: root Setup (ScreenView), then
        /// "ScreenPageSetupItem.Options" and one "ScreenPageSetupOptionsItem.*" id, both at
        /// ScreenViewSetup. The id prefix "ScreenPageFullSetupOptionsItem." keeps these apart from
        /// the two-level setup items.
        /// </summary>
        private static void CreateSetupOptionsItems()
        {
            // The chain lists the menu path from the top down. For Console it is root Setup, then
            // Options, then Console, and the last entry's suffix matches the function id's suffix.
            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.Console", AssignerRegularity.Supplied, 0, 0, new[] { "Cnsl", "Console" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.Console", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.System", AssignerRegularity.Supplied, 0, 0, new[] { "Syst", "System" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.System", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            // The label array here has a single entry, "User", instead of a short form and a long
            // form. The next item, Path, has the same shape.
            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.User", AssignerRegularity.Supplied, 0, 0, new[] { "User" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.User", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.Path", AssignerRegularity.Supplied, 0, 0, new[] { "Path" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.Path", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            // Same three-entry chain shape as the other option items. Only the last
            // NetworkFunctionId and the labels change.
            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.Meters", AssignerRegularity.Supplied, 0, 0, new[] { "Mets", "Meters" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.Meters", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.Network", AssignerRegularity.Supplied, 0, 0, new[] { "Ntwk", "Network" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.Network", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.SurfaceToEngine", AssignerRegularity.Supplied, 0, 0, new[] { "Ntwk", "Network" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.SurfaceToEngine", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            // The short label is four characters, like most short labels in this file, while the
            // long label spells the page out.
            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.ExternalCommunication", AssignerRegularity.Supplied, 0, 0, new[] { "ExCm", "External Communication" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.ExternalCommunication", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.Monitoring", AssignerRegularity.Supplied, 0, 0, new[] { "Mntr", "Monitoring" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.Monitoring", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.Surface", AssignerRegularity.Supplied, 0, 0, new[] { "Srfc", "Surface" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.Surface", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            // The id suffix is "PA" and the long label is "Production Automation". The chain's
            // last entry uses the suffix.
            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.PA", AssignerRegularity.Supplied, 0, 0, new[] { "PA", "Production Automation" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.PA", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);

            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.DAW", AssignerRegularity.Supplied, 0, 0, new[] { "DAW", "DAW Setup" },
                                                  new[]
                                                      {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupOptionsItem.DAW", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                                  false, false, LedColourType.OffWhite, false, null, null);
            // This Automation option is a separate function from the root-level
            // "ScreenPageRootItem.Automation" switch. Its id and chain are under Setup and
            // Options, so the two do not share an id.
            new AndSwitchFunction("ScreenPageFullSetupOptionsItem.Automation", AssignerRegularity.Supplied, 0, 0, new[] { "Auto", "Automation" },
                                  new[]
                                      {
                                          new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                                          new NetworkFunctionId("ScreenPageSetupItem.Options", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                                          new NetworkFunctionId("ScreenPageSetupOptionsItem.Automation", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
                                      },
                                  false, false, LedColourType.OffWhite, false, null, null);
        }

        /// <summary>
        /// Static: it makes the two routing pages. Each chain has three entries: root Setup,
        /// "ScreenPageSetupItem.Routing", then a "ScreenPageSetupRoutingItem.*" id. The function
        /// ids still use the two-level "ScreenPageFullSetupItem." prefix, which is why these are
        /// kept apart from CreateSetupItems.
        /// </summary>
        private static void CreateRoutingItems()
        {
            // The third chain entry here is SystemRouting, while the function id ends in Routing.
            // Code that looks this function up must use "ScreenPageFullSetupItem.Routing", not the
            // chain item name.
            new AndSwitchFunction("ScreenPageFullSetupItem.Routing", AssignerRegularity.Supplied, 0, 0, new[] { "Rte", "Routing" },
                                          new[]
                                              {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Routing", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupRoutingItem.SystemRouting", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                          false, false, LedColourType.OffWhite, false, null, null);

            // Shares its first two chain entries with the function above and differs only in the
            // third, PatchManager, and in its own id.
            new AndSwitchFunction("ScreenPageFullSetupItem.PatchManager", AssignerRegularity.Supplied, 0, 0, new[] { "Rte", "Routing" },
                                          new[]
                                              {
                new NetworkFunctionId("ScreenPageRootItem.Setup", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenView),
                new NetworkFunctionId("ScreenPageSetupItem.Routing", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup),
                new NetworkFunctionId("ScreenPageSetupRoutingItem.PatchManager", AssignerRegularity.Supplied, 0, 0, AssignerFunctionLocation.ScreenViewSetup)
            },
                                          false, false, LedColourType.OffWhite, false, null, null);
        }

        /// <summary>
        /// Handles value events for this menu setup. It reacts only to root-item enum events and
        /// returns false for any other argument type, so the bool reports whether the input was
        /// handled here.
        /// </summary>
        public override bool UserInput(ValueEventArgs args)
        {
            // The pattern match also yields false for a null args, because `is` with a type
            // pattern fails on null.
            if (args is EnumValueEventArgs<ScreenViewMenuRootItem> evt)
            {
                // Sends the chosen root item, for example ScreenViewMenuRootItem.Setup, to the
                // controller and returns its result as this method's result.
                return applicationViewController.LoadSymbol(evt.EnumValue);
            }

            // Any non-root event type ends here without touching the controller.
            return false;
        }

        /// <summary>
        /// Lets the controller push a root item into the menu function, for example to restore a
        /// saved choice. It relies on rootItemFunction, which the constructor has already created.
        /// </summary>
        internal void SaveConfig(ScreenViewMenuRootItem rootItem)
        {
            // Wraps the value in the same EnumValueEventArgs type that UserInput matches on, so
            // the function receives it in the form used for root-item events.
            rootItemFunction.SetValue(new EnumValueEventArgs<ScreenViewMenuRootItem>(rootItem));
        }
    }
}
