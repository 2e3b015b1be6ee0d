/*
 * Swaps function groups into named swap points of parent groups. FunctionGroupSwapper stores pairs
 * of parent and contained group ids for each swap point and resolves them to groups through
 * GroupManager on first use. On each Swap it tells every parent to take its contained group at
 * that point. EnumDrivenGroupSwapper builds one such swapper per enum value plus a default one,
 * and registers a private control with the assigner. Enum values arriving at that control choose
 * which swapper runs; invalid output or an unknown value runs the default. Groups must be added
 * before the first Swap or ShowSwapInfo, because resolution happens once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// TEnum is a struct so it can be made nullable; a null value marks the default entry.
    /// </summary>
    public class EnumDrivenGroupSwapper<TEnum> where TEnum : struct
    {
        private readonly FunctionGroupSwapper defaultSwapper;
        /// <summary>
        /// Wraps the single parent name and swap point into one-element arrays for the main
        /// constructor.
        /// </summary>
        public EnumDrivenGroupSwapper(NetworkFunctionId functionId, string controlNameSuffix, string parentGroupName, string swapPoint, FunctionGroupSpecifier[] parentGroupSpecifiers, FunctionDetails[] functionDetails)
                : this(functionId,
                        controlNameSuffix,
                        new string[] { parentGroupName },
                        new string[] { swapPoint },
                        parentGroupSpecifiers,
                        functionDetails)
        {
        }

        private readonly Dictionary<TEnum, FunctionGroupSwapper> swappersByValue = new Dictionary<TEnum, FunctionGroupSwapper>();
        /// <summary>
        /// parentGroupNames, and each entry's NewContainedGroupNames and GroupSpecifiers, are read
        /// by swap point position. Each must have at least as many entries as swapPoints.
        /// </summary>
        public EnumDrivenGroupSwapper(NetworkFunctionId functionId, string controlNameSuffix, string[] parentGroupNames, string[] swapPoints, FunctionGroupSpecifier[] parentGroupSpecifiers, FunctionDetails[] functionDetails)
        {
            var swapPointCount = swapPoints.Length;

            var functionDetailsList = functionDetails.ToList();

            // If no entry has a null EnumValue, a default entry is added that puts the blank
            // function group into every swap point. This is why the assert below always holds.
            if (!functionDetails.Any(details => !details.EnumValue.HasValue))
            {
                var blankGroupId = FunctionGroup.BlankFunctionGroupId;
                functionDetailsList.Add(new FunctionDetails(null, Enumerable.Repeat(blankGroupId.Name, swapPointCount).ToArray(), Enumerable.Repeat(new FunctionGroupSpecifier(blankGroupId.Regularity, blankGroupId.Regular, blankGroupId.Index), swapPointCount).ToArray()));
            }

            foreach (var currentItem in functionDetailsList)
            {
                var functionGroupSwapper = new FunctionGroupSwapper();

                // When enum values repeat, or several entries are null, the swapper of the last
                // one listed is kept.
                if (currentItem.EnumValue.HasValue)
                {
                    swappersByValue[currentItem.EnumValue.Value] = functionGroupSwapper;
                }
                else
                {
                    this.defaultSwapper = functionGroupSwapper;
                }

                for (int i = 0;
                        i < swapPointCount;
                        i++)
                {
                    var parentGroupName = parentGroupNames[i];

                    var swapPoint = swapPoints[i];

                    var newContainedGroupName = currentItem.NewContainedGroupNames[i];
                    var groupSpecifier = currentItem.GroupSpecifiers[i];

                    // Each parent specifier yields one pair. Example: swap point Top, parent name
                    // Main, parent specifiers s1 and s2, and an entry named GroupA with no
                    // specifier give the pairs s1 Main to s1 GroupA and s2 Main to s2 GroupA. With
                    // a specifier g, both parents get the g GroupA group.
                    functionGroupSwapper.AddGroups(swapPoint, parentGroupSpecifiers.Select(parentGroupSpecifier =>
                            new FunctionGroupSwapper.SwapFunctionGroupIdPair(
                                    parentGroupSpecifier.ToFunctionGroupId(parentGroupName),
                                    (groupSpecifier ?? parentGroupSpecifier).ToFunctionGroupId(newContainedGroupName))));
                }
            }

            PriroraAssert.Assert(this.defaultSwapper != null);

            // The control is named from the function id plus controlNameSuffix and is assigned to
            // that id, so values of that function drive the selection.
            var assignerControl = new SwapperControl(functionId.Name + controlNameSuffix, functionId.Regularity, functionId.Regular, functionId.Index, this);
            AssignerLib.Assigner.TheAssigner.AssignById(assignerControl, functionId, functionId.Location);
        }
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("EnumDrivenGroupSwapper", SourceLevels.Warning);

        /// <summary>
        /// A null value, or one with no swapper of its own, falls back to the default swapper,
        /// which is never null after construction.
        /// </summary>
        private void SelectSwapper(TEnum? enumValue)
        {
            FunctionGroupSwapper swapper = null;

            if (enumValue.HasValue)
            {
                swappersByValue.TryGetValue(enumValue.Value, out swapper);
            }

            if (swapper == null)
            {
                swapper = this.defaultSwapper;
            }

            swapper.Swap();
        }

        /// <summary>
        /// Keeps the last PrepareEventArgs and acts on values only while it reports valid output.
        /// </summary>
        private class SwapperControl : AssignerControl
        {
            private readonly EnumDrivenGroupSwapper<TEnum> owner;
            private PrepareEventArgs prepareArgs;

            public SwapperControl(string name, AssignerRegularity regularity, int regular, int index, EnumDrivenGroupSwapper<TEnum> owner) : base(name, regularity, regular, index)
            {
                this.owner = owner;
            }
            public override void Display(ValueEventArgs e)
            {
                // Read once into a local so a Prepare call in between cannot change the args
                // between the check and the switch. Before any Prepare, or while output is
                // invalid, values are ignored.
                var prepareArgs = this.prepareArgs;
                if (prepareArgs != null && prepareArgs.OutputValid == OutputValidity.Valid)
                {
                    switch (e)
                    {
                        case EnumValueEventArgs<TEnum> enumValueEventArgs:
                            this.owner.SelectSwapper(enumValueEventArgs.EnumValue);
                            return;

                        // An unexpected args type is traced and the default swapper runs.
                        default:
                            EnumDrivenGroupSwapper<TEnum>.trace.TraceEvent(TraceEventType.Error, "Received unsupported ValueEventArgs of type " + e.GetType());
                            this.owner.SelectSwapper(default(TEnum?));
                            return;
                    }
                }
            }

            /// <summary>
            /// Losing valid output swaps the default groups in at once, without waiting for a
            /// value.
            /// </summary>
            public override void Prepare(PrepareEventArgs e)
            {
                this.prepareArgs = e;
                if (this.prepareArgs.OutputValid != OutputValidity.Valid)
                {
                    this.owner.SelectSwapper(default(TEnum?));
                }
            }
        }

        /// <summary>
        /// One row of the swap table: the enum value (null for the default) and, for each swap
        /// point, the contained group name and an optional specifier. A null specifier means the
        /// parent's specifier is used.
        /// </summary>
        public class FunctionDetails
        {
            private readonly TEnum? enumValue;
            private readonly string[] newContainedGroupNames;
            private readonly FunctionGroupSpecifier[] groupSpecifiers;

            public FunctionDetails(TEnum? enumValue, string newContainedGroupName, FunctionGroupSpecifier groupSpecifier = null)
                    : this(enumValue,
                            new string[] { newContainedGroupName },
                            new FunctionGroupSpecifier[] { groupSpecifier })
            {
            }

            public FunctionDetails(TEnum? enumValue, string[] newContainedGroupNames, FunctionGroupSpecifier[] groupSpecifiers = null)
            {
                this.enumValue = enumValue;
                this.newContainedGroupNames = newContainedGroupNames;
                // Missing specifiers become an array of nulls of the same length, so reading by
                // swap point position never meets a null array.
                this.groupSpecifiers = groupSpecifiers ?? Enumerable.Repeat((FunctionGroupSpecifier)null, newContainedGroupNames.Length).ToArray();
            }

            public TEnum? EnumValue => this.enumValue;

            public string[] NewContainedGroupNames => this.newContainedGroupNames;

            public FunctionGroupSpecifier[] GroupSpecifiers => this.groupSpecifiers;
        }
    }

    /// <summary>
    /// Collects id pairs while groupsResolved is false. The first Swap or ShowSwapInfo turns them
    /// into group objects and freezes the list.
    /// </summary>
    public class FunctionGroupSwapper
    {
        private bool groupsResolved;
        private readonly object syncLock = new object();
        private readonly List<SwapPointEntry> swapPoints = new List<SwapPointEntry>();

        public FunctionGroupSwapper()
        {
            groupsResolved = false;
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("FunctionGroupSwapper");

        /// <summary>
        /// Runs swap points in the order they were added, and the pairs within each in order. The
        /// list is read without the lock because it no longer changes once resolved.
        /// </summary>
        public void Swap()
        {
            ResolveGroups();

            foreach (var item in swapPoints)
            {
                var swapPoint = item.SwapPoint;

                foreach (var currentItem in item.FunctionGroupPairs)
                {
                    currentItem.ParentGroup.Swap(swapPoint, currentItem.NewContainedGroup);
                } // end foreach loop of FunctionGroupPairs within this SwapPoint
            }    // end foreach loop of SwapPoints
        }

        /// <summary>
        /// swapGroups is copied before locking, so a lazy sequence is evaluated once, here. Calls
        /// made after resolution are refused with an error trace, and their pairs are dropped.
        /// </summary>
        public void AddGroups(string swapPoint, IEnumerable<SwapFunctionGroupIdPair> swapGroups)
        {
            var list = swapGroups.ToList();

            lock (this.syncLock)
            {

                if (this.groupsResolved)
                {
                    FunctionGroupSwapper.trace.TraceEvent(TraceEventType.Error, 0, "Attempt to add swap point {0} but groups already resolved.", new object[]
                    {
                        swapPoint
                    });
                }
                else
                {
                    this.swapPoints.Add(new SwapPointEntry
                    {
                        SwapPoint = swapPoint,
                        FunctionGroupIdPairs = list
                    });
                }
            }
        }

        public void AddGroup(string swapPoint, FunctionGroupId parentGroup, FunctionGroupId newContainedGroup)
        {
            AddGroups(swapPoint, new SwapFunctionGroupIdPair[]
            {
                new SwapFunctionGroupIdPair(parentGroup, newContainedGroup)
            });
        }

        /// <summary>
        /// The unlocked test skips the lock once groups are resolved, and the test inside the lock
        /// stops two threads from both resolving. A pair whose parent or contained group
        /// GroupManager cannot find is left out with an error trace. Because resolution runs once,
        /// it stays out even if that group is created later.
        /// </summary>
        private void ResolveGroups()
        {
            if (!this.groupsResolved)
            {
                lock (this.syncLock)
                {
                    if (!this.groupsResolved)
                    {
                        foreach (var item in this.swapPoints)
                        {
                            item.FunctionGroupPairs = new List<FunctionGroupPair>(item.FunctionGroupIdPairs.Count);

                            foreach (var swapGroup in item.FunctionGroupIdPairs)
                            {
                                var parentFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(swapGroup.ParentGroupId);
                                var newContainedFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(swapGroup.NewContainedGroupId);

                                if (parentFunctionGroup == null)
                                {
                                    FunctionGroupSwapper.trace.TraceEvent(TraceEventType.Error, 0, "Swap point {0} failed to find parent function group {1}.", new object[]
                                    {
                                        item.SwapPoint,
                                        swapGroup.ParentGroupId
                                    });
                                }
                                else if (newContainedFunctionGroup == null)
                                {
                                    FunctionGroupSwapper.trace.TraceEvent(TraceEventType.Error, 0, "Swap point {0} failed to find new contained function group {1}.", new object[]
                                    {
                                        item.SwapPoint,
                                        swapGroup.NewContainedGroupId
                                    });
                                }
                                else
                                {
                                    item.FunctionGroupPairs.Add(new FunctionGroupPair(parentFunctionGroup, newContainedFunctionGroup));
                                }
                            }
                            // The id list is released; only FunctionGroupPairs is used from here
                            // on.
                            item.FunctionGroupIdPairs = null;
                        }
                    }
                    this.groupsResolved = true;
                }
            }
        }


        /// <summary>
        /// Resolves first, so the printed counts reflect the groups that were found rather than the
        /// ids that were added.
        /// </summary>
        public void ShowSwapInfo()
        {
            ResolveGroups();

            foreach (var item in swapPoints)
            {
                var n = item.FunctionGroupPairs.Count;
                Console.WriteLine("SwapPoint \"{0}\", {1} Groups including:", item.SwapPoint, n);

                if (n == 0)
                {
                    Console.WriteLine("None");
                }
                else
                {
                    var i = 0;
                    Console.WriteLine(" swap <{0}> into <{1}>", item.FunctionGroupPairs[i].NewContainedGroup, item.FunctionGroupPairs[i].ParentGroup);
                }
            }
        }

        /// <summary>
        /// The unresolved form of a pair, held until first use.
        /// </summary>
        public class SwapFunctionGroupIdPair
        {
            private readonly FunctionGroupId parentGroupId;
            private readonly FunctionGroupId newContainedGroupId;
            public SwapFunctionGroupIdPair(FunctionGroupId parentGroupId, FunctionGroupId newContainedGroupId)
            {
                this.parentGroupId = parentGroupId;
                this.newContainedGroupId = newContainedGroupId;
            }

            public FunctionGroupId ParentGroupId => this.parentGroupId;

            public FunctionGroupId NewContainedGroupId => this.newContainedGroupId;
        }

        /// <summary>
        /// The resolved form: the parent group and the group it receives at the swap point.
        /// </summary>
        private class FunctionGroupPair
        {
            private readonly FunctionGroup parentGroup;
            private readonly FunctionGroup newContainedGroup;

            public FunctionGroupPair(FunctionGroup parentGroup, FunctionGroup newContainedGroup)
            {
                this.parentGroup = parentGroup;
                this.newContainedGroup = newContainedGroup;
            }

            public FunctionGroup ParentGroup => this.parentGroup;

            public FunctionGroup NewContainedGroup => this.newContainedGroup;
        }

        /// <summary>
        /// For each swap point, FunctionGroupIdPairs is filled before resolution and null after it,
        /// and FunctionGroupPairs is the reverse.
        /// </summary>
        private class SwapPointEntry
        {
            private string swapPoint;
            private List<SwapFunctionGroupIdPair> functionGroupIdPairs;
            private List<FunctionGroupPair> functionGroupPairs;

            public string SwapPoint
            {
                get
                {
                    return this.swapPoint;
                }
                set
                {
                    this.swapPoint = value;
                }
            }
            public List<SwapFunctionGroupIdPair> FunctionGroupIdPairs
            {
                get
                {
                    return this.functionGroupIdPairs;
                }
                set
                {
                    this.functionGroupIdPairs = value;
                }
            }
            public List<FunctionGroupPair> FunctionGroupPairs
            {
                get
                {
                    return this.functionGroupPairs;
                }
                set
                {
                    this.functionGroupPairs = value;
                }
            }
        }
    }
}
