/*
 * Builds the switch-following setup page. It holds a FollowActive LED switch and a
 * FollowingSetupViewModel covering four switch types across seven path types. The constructor
 * creates both children, then projects the setup's per-path-type following states into a
 * DataMatrix. Rows of the matrix are switch types; columns are path types, each split by switch
 * type. LoadInScope later wires both children to assigner functions in the SwitchFollowing
 * location.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DisplayUtils.DataProjection;
using System.Windows;
using PRIRORA.FrontPanel.Shared.SwitchFollowing;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.SwitchFollowing;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class FollowSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Drives three things: the captions used as matrix row and column labels, the function
        /// names passed to the setup, and the names used to filter following states.
        /// </summary>
        private static readonly Dictionary<FollowingSwitchType, string> switchTypeCaptions =
            new Dictionary<FollowingSwitchType, string>
            {
                {FollowingSwitchType.Select, "Select"},
                {FollowingSwitchType.Soloing, "Afl"},
                {FollowingSwitchType.PreListen, "Pfl"},
                {FollowingSwitchType.Talkback, "Q"}
            };

        /// <summary>
        /// Built from the enum names, not the captions, so Soloing becomes "Soloing" rather than
        /// "Afl"; these are the names matched against PressFunctionName.
        /// </summary>
        private static readonly string[] functionNames =
            switchTypeCaptions.Keys.Select(switchType => switchType.ToString()).ToArray();

        /// <summary>
        /// The Name values are display labels and can differ from the regularity, such as InputChannel
        /// shown as "Chan" and Vca as "VCA".
        /// </summary>
        private static readonly PathsSpecifier[] pathSpecifiers =
        {
            new PathsSpecifier(AssignerRegularity.InputChannel){Name = "Chan"},
            new PathsSpecifier(AssignerRegularity.Master){Name = "Master"},
            new PathsSpecifier(AssignerRegularity.Stem){Name = "Stem"},
            new PathsSpecifier(AssignerRegularity.Aux){Name = "Aux"},
            new PathsSpecifier(AssignerRegularity.MixMinus){Name = "Mix Minus"},
            new PathsSpecifier(AssignerRegularity.Track){Name = "Track"},
            new PathsSpecifier(AssignerRegularity.Vca){Name = "VCA"},
        };

        /// <summary>
        /// Kept as a field because LoadInScope must connect this same instance to the assigner.
        /// </summary>
        private FollowingSetupViewModel followingSetup;

        public FollowSetupViewModel()
        {
            // followingSetup is assigned inside the argument list, so it is already set when
            // CreateDataMatrix reads it on the next line.
            AddChildren(
                followingSetup = new FollowingSetupViewModel(functionNames, pathSpecifiers),
                FollowActive = new LedSwitchAssignerControlViewModel()
                );
            DataMatrix = CreateDataMatrix(followingSetup);
        }

        public LedSwitchAssignerControlViewModel FollowActive { get; private set; }
        public DataMatrix DataMatrix { get; private set; }

        /// <summary>
        /// Builds four grouped columns for each path type in PathTypesSettings, all grouped as
        /// "Path type" and keyed by that path type. With seven path types that gives 28 columns.
        /// </summary>
        private static DataMatrix CreateDataMatrix(FollowingSetupViewModel setup)
        {
            List<AxisEntry> columns =
                new List<AxisEntry>(
                    setup.PathTypesSettings.SelectMany(pathType => switchTypeCaptions.Select(
                        entry => new GroupedAxisEntry(entry.Value) { Grouping = "Path type", Key = pathType })));

            // One row per switch type, labelled with its caption, giving four rows.
            List<AxisEntry> rows = switchTypeCaptions.Values.Select(caption => new AxisEntry(caption)).ToList();

            // For each switch type name, yields one DataPointGroup per path type. Each group holds
            // that path type's following states whose PressFunctionName equals the name; for
            // example, the "Talkback" row collects states whose PressFunctionName is "Talkback".
            return new DataMatrix(switchTypeCaptions.Keys.Select(switchType => switchType.ToString())
                .Select(functionName => setup.PathTypesSettings.Select(pathType => new DataPointGroup(
                    pathType.FollowingStates.Where(state => state.PressFunctionName == functionName)))), columns, rows);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The control is built under the name "FollowActive" and then bound to the
            // "SwitchFollowingActive" network function, using Default regularity and zero for both
            // numeric arguments.
            FollowActive.BuildAssignerControl(assignerScope, "FollowActive");
            FollowActive.AssignControlToFunction(new NetworkFunctionId("SwitchFollowingActive", AssignerRegularity.Default, 0, 0, AssignerFunctionLocation.SwitchFollowing));
            // Uses the same SwitchFollowing location as the FollowActive function above.
            followingSetup.ConnectToAssignerFunctions(assignerScope, AssignerFunctionLocation.SwitchFollowing);
        }

        /// <summary>
        /// ToArray runs the filter once at construction, so later changes to a path type's
        /// FollowingStates are not reflected in the group.
        /// </summary>
        public class DataPointGroup : Collection<object>, IGroupedData
        {
            public DataPointGroup(IEnumerable<object> objects)
                : base(objects.ToArray())
            {
            }

        }
    }
}
