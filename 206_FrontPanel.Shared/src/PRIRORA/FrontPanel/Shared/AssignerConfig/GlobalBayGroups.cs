using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.AssignerConfig
{
    /// <summary>
    /// The channel view's details bay ("GlobalBayControls" / "GlobalBayFunctions" at Regularity2, the regular and index
    /// given; 033's ChannelDetailsViewModel assigns the pair at regular 1, index 0): each section switch of the bay
    /// ("BayButtons." + section + "Selected", which the details window's panels build in its scope) joined to the
    /// function that selects that section into the bay ("Bay.Select" + section, 026's section function groups).
    /// </summary>
    public class GlobalBayGroups : GroupBuilder
    {
        public const string ControlGroupName = "GlobalBayControls";
        public const string FunctionGroupName = "GlobalBayFunctions";
        public const AssignerRegularity Regularity = AssignerRegularity.Regularity2;

        /// <summary>
        /// The bay's switches (by the name the details window's panels give them) and the section each selects, in the
        /// names of 026's section functions.
        /// </summary>
        private static readonly string[,] sectionSwitches =
        {
            { "EyeconixSelected", "Eyeconix" },
            { "InputSelected", "Input" },
            { "Dynamics1Selected", "Dynamics1" },
            { "Dynamics2Selected", "Dynamics2" },
            { "EQSelected", "EQ" },
            { "InsertSelected", "Insert" },
            { "DelaySelected", "Delay" },
            { "PanSelected", "Panner" },
            { "FaderSelected", "Fader" },
            { "AuxSelected", "Aux" },
            { "MixMinusSelected", "MixMinus" },
            { "TrackSelected", "TrackBus" },
            { "StemSelected", "Stem" },
            { "MasterSelected", "Master" },
        };

        private readonly int regular;
        private readonly int index;

        public GlobalBayGroups(int regular, int index)
        {
            this.regular = regular;
            this.index = index;
        }

        public ControlGroupId ControlGroupId
        {
            get { return new ControlGroupId(ControlGroupName, Regularity, regular, index); }
        }

        public FunctionGroupId FunctionGroupId
        {
            get { return new FunctionGroupId(FunctionGroupName, Regularity, regular, index); }
        }

        protected override void BuildControlGroups()
        {
            var controls = new ControlGroup(ControlGroupId);
            for (int i = 0; i < sectionSwitches.GetLength(0); i++)
            {
                controls.AddControl("BayButtons." + sectionSwitches[i, 0], Regularity, regular, index);
            }
        }

        protected override void BuildFunctionGroups()
        {
            var functions = new FunctionGroup(FunctionGroupId);
            for (int i = 0; i < sectionSwitches.GetLength(0); i++)
            {
                functions.AddFunction("Bay.Select" + sectionSwitches[i, 1], AssignerRegularity.Spec, 0, 0, AssignerFunctionLocation.MixControlSurface);
            }
        }
    }
}
