/*
 * Sets up the static channel view layout for the assigner. A root control group at Location1 holds
 * four display-section buttons and two nested control groups, one for path link controls and one
 * for browsers. A root function group holds four display-section functions and matching nested
 * path link and browser function groups. The control tree and the function tree are built in
 * separate GroupBuilder overrides. The only state they share is the application instance number,
 * read once in the constructor.
 */
namespace PRIRORA.FrontPanel.Broadcast.AssignerConfig
{
    using NetworkTypes;
    using AssignerGroups;
    using PRIRORA.SystemStartSequencerClientLib;

    public class ChannelViewStaticGroups : GroupBuilder
    {
        /// <summary>
        /// Both root ids use Location regularity with 0, 0, the same pattern the nested groups
        /// below use.
        /// </summary>
        public static readonly ControlGroupId RootControlGroupId = new ControlGroupId("ChannelViewStaticControls", AssignerRegularity.Location, 0, 0);
        public static readonly FunctionGroupId RootFunctionGroupId = new FunctionGroupId("ChannelViewStaticFunctions", AssignerRegularity.Location, 0, 0);
        /// <summary>
        /// Fixed for the object's lifetime and read only when building the SpillEnabled function.
        /// </summary>
        readonly int numAppInstance;

        public ChannelViewStaticGroups()
        {
            // Stored so BuildFunctionGroups can give SpillEnabled a number tied to this
            // application instance rather than 0.
            this.numAppInstance = SystemStartSequencerClientUtils.GetAppInstanceNumAsInt();
        }

        /// <summary>
        /// The nested groups are created with their own names and added as children of the root.
        /// Each group in this tree uses Location regularity, 0, 0 and
        /// AssignerControlLocation.Location1.
        /// </summary>
        protected override void BuildControlGroups()
        {
            // Channel View Controls
            new ControlGroup(RootControlGroupId, AssignerControlLocation.Location1)
                // Display Section Controls
                .AddControl("SpillButton")
                .AddControl("ViewButton")
                .AddControl("SoloClearButton")
                .AddControl("FollowDetailButton")
                .AddControlGroup(new ControlGroup("PathLinkControls", AssignerRegularity.Location, 0, 0, AssignerControlLocation.Location1)
                    .AddControl("PathLink.LinkMode")
                    .AddControl("PathLink.SelectMode")
                    .AddControl("PathLink.ChannelCopy")
                    .AddControl("PathLink.BusFeedCopy")
                    .AddControl("PathLink.SourcePath")
                    .AddControl("PathLink.LinkSuspend"))
                .AddControlGroup(new ControlGroup("ChannelViewBrowserControls", AssignerRegularity.Location, 0, 0, AssignerControlLocation.Location1)
                    .AddControl("PathPresetsBrowser")
                    .AddControl("DetailsWindow.FxPresetsBrowser"));
        }

        /// <summary>
        /// Only SpillEnabled takes this.numAppInstance, as the second of its two numeric arguments;
        /// every other entry uses 0, 0. SoloClear and the two browser navigators use Master
        /// regularity with AssignerFunctionLocation.Next. The path link functions use Master with
        /// LocalFunction. CombinedFollowDetail alone uses RegularLocation.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            // Channel View Functions 
            new FunctionGroup(RootFunctionGroupId)
                // Display Section Functions
                .AddFunction("SpillEnabled", AssignerRegularity.Location, 0, this.numAppInstance, AssignerFunctionLocation.LocalFunction)
                .AddFunction("SelectRoutingView", AssignerRegularity.Location, 0, 0, AssignerFunctionLocation.LocalFunction)
                .AddFunction("SoloClear", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.Next)
                .AddFunction("CombinedFollowDetail", AssignerRegularity.RegularLocation, 0, 0, AssignerFunctionLocation.LocalFunction)

                .AddFunctionGroup(new FunctionGroup("PathLinkFunctions", AssignerRegularity.Location, 0,0)
                    .AddFunction("PathLink.Mode", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.LocalFunction)
                    .AddFunction("PathLink.Select", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.LocalFunction)
                    .AddFunction("PathLink.ChannelCopy", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.LocalFunction)
                    .AddFunction("PathLink.BusFeedCopy", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.LocalFunction)
                    .AddFunction("PathLink.SourcePath", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.LocalFunction)
                    .AddFunction("PathLink.SuspendLink", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.LocalFunction))

                .AddFunctionGroup(new FunctionGroup("ChannelViewBrowserFunctions", AssignerRegularity.Location, 0, 0)
                    .AddFunction("Chan Details Presets Navigator", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.Next)
                    .AddFunction("Chan Insert Effects Presets Navigator", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.Next));
        }
    }
}
