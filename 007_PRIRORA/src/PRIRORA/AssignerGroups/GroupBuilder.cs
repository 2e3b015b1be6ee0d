using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    // Methods calls defined while building Chart membership groups.
    public static class GroupBuilderExtensionMethods
    {
        #region XmlFile Build Methods.

        #region Function Group Builds
        /// <summary>
        /// Extension methods on an enumeration with elements containing dynamically built
        /// function names.
        /// </summary>
        /// <param name="sourceEnumerable">Dynamically built, similar function names.</param>
        /// <param name="functionGroupName">Function group that will cover the list of Functions.</param>
        /// <returns>An enumeration of Function Group Ids corresponding to the dynamically built
        /// Function Names.</returns>
        public static IEnumerable<FunctionGroupId> ToFunctionGroupIds(this IEnumerable<IConvertsToFunctionGroupId> sourceEnumerable, string functionGroupName)
        {
            // Lazy: each source is converted only when the result is enumerated, so a changed
            // function group name or source list is seen at that time, not at the call.
            return sourceEnumerable.Select(source => source.ToFunctionGroupId(functionGroupName));
        }

        /// <summary>
        /// Extension methods for building swap pairs from select function name source.
        /// </summary>
        /// <param name="sourceEnumerable">Dynamically built, similar function names.</param>
        /// <param name="parentFunctionGroupName">Parent group selector</param>
        /// <param name="newContainedFunctionGroupName">New function group name to swap in.</param>
        /// <returns>Enumeration of Function Group Id swap pairs.</returns>
        public static IEnumerable<FunctionGroupSwapper.SwapFunctionGroupIdPair> ToSwapFunctionGroupIdPairs(this IEnumerable<IConvertsToFunctionGroupId> sourceEnumerable, string parentFunctionGroupName, string newContainedFunctionGroupName)
        {
            // Each pair maps the same source twice, once under the parent group name and once
            // under the new contained group name, so both ids share the source's regularity,
            // regular and index.
            return sourceEnumerable.Select(source => new FunctionGroupSwapper.SwapFunctionGroupIdPair(source.ToFunctionGroupId(parentFunctionGroupName),
                                                                                            source.ToFunctionGroupId(newContainedFunctionGroupName)));
        }
        #endregion

        #region Membership Group Builds
        /// <summary>
        /// Convenient single definition of a control assignment group based on the given Control
        /// Group Specifier.
        /// </summary>
        /// <param name="specifier">Control group specifier.</param>
        /// <param name="controlGroupName">Control group name.</param>
        /// <returns>Chart membership control group created from specifier and control group name.</returns>
        public static ControlGroup BuildSpecifiedControlGroup(this ControlGroupSpecifier specifier, string controlGroupName)
        {
            // Control groups built here are always placed at the Assigner control location;
            // callers needing another location must construct the ControlGroup directly.
            return new ControlGroup(specifier.ToControlGroupId(controlGroupName), AssignerControlLocation.Assigner);
        }

        /// <summary>
        /// Convenient single definition of a function assignment group based on the given Function
        /// Group Specifier.
        /// </summary>
        /// <param name="specifier">Function group specifier.</param>
        /// <param name="functionGroupName">Function group name.</param>
        /// <returns>Chart membership function group created from specifier and function
        /// group name.</returns>
        public static FunctionGroup BuildSpecifiedFunctionGroup(this FunctionGroupSpecifier specifier, string functionGroupName)
        {
            return new FunctionGroup(specifier.ToFunctionGroupId(functionGroupName));
        }

        /// <summary>
        /// Add the same function twice to this function group.
        /// </summary>
        /// <param name="functionGroup">Function group to add to and then return.</param>
        /// <param name="functionName">Function name.</param>
        /// <param name="regularity">Chart regularity.</param>
        /// <param name="regular">Regular number.</param>
        /// <param name="index">Function index.</param>
        /// <param name="location">Whether this function is expected in Chart 1 or further</param>
        /// <returns>Self reference.</returns>
        public static FunctionGroup AddFunctionTwice(this FunctionGroup functionGroup, string functionName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, AssignerFunctionLocation location = AssignerFunctionLocation.Assigner)
        {
            // Both adds use identical arguments, so the group ends up holding two entries for one
            // function; the returned value is the group from the second add.
            functionGroup.AddFunction(functionName, regularity, regular, index, location);
            return functionGroup.AddFunction(functionName, regularity, regular, index, location);
        }

        /// <summary>
        /// Add the same function ID twice to this function group.
        /// </summary>
        /// <param name="functionGroup">Function group to add to and then return.</param>
        /// <param name="functionId">Function Id.</param>
        /// <returns>Self reference.</returns>
        public static FunctionGroup AddFunctionTwice(this FunctionGroup functionGroup, NetworkFunctionId functionId)
        {
            // The same id object is added twice rather than two separate ids, giving a group with
            // two slots bound to one function.
            functionGroup.AddFunction(functionId);
            return functionGroup.AddFunction(functionId);
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Container class for producing a collection of MembershipGroups.
    /// </summary>
    public abstract class GroupBuilder
    {
        /// <summary>
        /// Function group which will overload Assigner action controls to perform no actions.
        /// </summary>
        public static readonly NetworkFunctionId NoFunctionId = new NetworkFunctionId(CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.Assigner);

        /// <summary>
        /// Helper function id for switching an LED on.
        /// </summary>
        public static readonly NetworkFunctionId LedOnId = new NetworkFunctionId("LedOn", AssignerRegularity.All, 0, 0, AssignerFunctionLocation.Assigner);

        /// <summary>
        /// Helper function id for switching an LED off.
        /// </summary>
        public static readonly NetworkFunctionId LedOffId = new NetworkFunctionId("LedOff", AssignerRegularity.All, 0, 0, AssignerFunctionLocation.Assigner);

        /// <summary>
        /// Cache of "no function" groups, keyed by their number of functions.
        /// </summary>
        private static readonly Dictionary<int, FunctionGroup> rootNode = new Dictionary<int, FunctionGroup>();
        /// <summary>
        /// Guards rootNode, which is a plain Dictionary shared by every builder; GetNoFunctionGroup
        /// may run from several threads.
        /// </summary>
        private static readonly object rootLock = new object();

        #region Builder Utility Methods

        /// <summary>
        /// Produce a collection of control group specifiers which contain a single regularity number.
        /// </summary>
        /// <param name="regularity">AssignerRegularity of the required control groups.</param>
        /// <param name="regular">Required regular number in each group.</param>
        /// <param name="minIndex">Inclusive start of index range for each group.</param>
        /// <param name="maxIndex">Inclusive end of index range for each group.</param>
        /// <returns>Collection of control group specifiers which contain regularity and index
        /// range, but with a single regularity number.</returns>
        protected static IEnumerable<ControlGroupSpecifier> GetControlGroupSpecifiers(AssignerRegularity regularity, int regular, int minIndex = 0, int? maxIndex = null)
        {
            // With no maxIndex only minIndex itself is produced (length 1). With minIndex 2 and
            // maxIndex 5 the length is 1 + 5 - 2 = 4, giving indexes 2, 3, 4, 5. A maxIndex below
            // minIndex - 1 gives a negative length and Enumerable.Range throws
            // ArgumentOutOfRangeException.
            var rangeLength = maxIndex.HasValue ? 1 + maxIndex.Value - minIndex : 1;
            return Enumerable.Range(minIndex, rangeLength).Select(index => new ControlGroupSpecifier(regularity, regular, index));
        }

        /// <summary>
        /// Produce a collection of control group specifiers which span a full range of regularity
        /// numbers.
        /// </summary>
        /// <param name="regularity">AssignerRegularity of the required control groups.</param>
        /// <param name="minRegular">Regular number of first group.</param>
        /// <param name="maxRegular">Regular number of last group.</param>
        /// <param name="minIndex">Index number of first group.</param>
        /// <param name="maxIndex">Index number of last group.</param>
        /// <returns>Collection of control group specifiers which contain regularity and index
        /// range and an increasing series of regularity numbers.</returns>
        protected static IEnumerable<ControlGroupSpecifier> GetControlGroupSpecifiers(AssignerRegularity regularity, int? minRegular = null, int? maxRegular = null, int minIndex = 0, int? maxIndex = null)
        {
            // Missing bounds fall back to the full regular range reported by
            // AssignerRegularityHelper for this regularity, so passing only regularity covers
            // every regular number.
            var minReg = minRegular ?? AssignerRegularityHelper.Min(regularity);
            var maxReg = maxRegular ?? AssignerRegularityHelper.Max(regularity);
            // Inclusive range: minReg 1 and maxReg 4 gives length 4, i.e. regulars 1 to 4; maxReg
            // below minReg - 1 makes Enumerable.Range throw.
            var rangeLength = 1 + maxReg - minReg;

            // Output is ordered by regular number first, then by index within each regular.
            return Enumerable.Range(minReg, rangeLength).SelectMany(regularNumber => GetControlGroupSpecifiers(regularity, regularNumber, minIndex, maxIndex));
        }

        /// <summary>
        /// Produce a collection of function group specifiers which contain a single regularity
        /// number.
        /// </summary>
        /// <param name="regularity">AssignerRegularity of the required function groups.</param>
        /// <param name="regular">Required regular number in each group.</param>
        /// <param name="minIndex">Inclusive start of index range for each group.</param>
        /// <param name="maxIndex">Inclusive end of index range for each group.</param>
        /// <returns>Collection of function group specifiers which contain regularity and index
        /// range, but with a single regularity number.</returns>
        protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(AssignerRegularity regularity, int regular, int minIndex = 0, int? maxIndex = null)
        {
            // Same inclusive range rule as the control group version: no maxIndex means a single
            // specifier at minIndex.
            var rangeLength = maxIndex.HasValue ? 1 + maxIndex.Value - minIndex : 1;
            return Enumerable.Range(minIndex, rangeLength).Select(index => new FunctionGroupSpecifier(regularity, regular, index));
        }
        /// <summary>
        /// Produce a collection of function group specifiers which span a full range of regularity
        /// numbers.
        /// </summary>
        /// <param name="regularity">AssignerRegularity of the required function groups.</param>
        /// <param name="regulars">Range of required regular numbers in each group.</param>
        /// <param name="minIndex">Index number of first group.</param>
        /// <param name="maxIndex">Index number of last group.</param>
        /// <returns>Collection of function group specifiers which contain regularity and index
        /// range and an increasing series of regularity numbers.</returns>
        protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(AssignerRegularity regularity, IEnumerable<int> regulars, int minIndex = 0, int? maxIndex = null)
        {
            // The order and any duplicates in regulars carry straight through to the output, one
            // block of index specifiers per regular.
            return regulars.SelectMany(regularNumber => GetFunctionGroupSpecifiers(regularity, regularNumber, minIndex, maxIndex));
        }

        /// <summary>
        /// The control group specifiers of the regulars bank to maxBank, each with the indexes index to maxIndex (the
        /// same as minRegular to maxRegular, as the overview's groups (132) name them).
        /// </summary>
        protected static IEnumerable<ControlGroupSpecifier> GetControlGroupSpecifiers(AssignerRegularity regularity, int bank, int maxBank, int index, int? maxIndex)
        {
            return GetControlGroupSpecifiers(regularity, (int?)bank, (int?)maxBank, index, maxIndex);
        }

        /// <summary>
        /// The function group specifiers of the regulars bank to maxBank, each with the indexes index to maxIndex (the
        /// same as minRegular to maxRegular, as the overview's groups (132) name them).
        /// </summary>
        protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(AssignerRegularity regularity, int bank, int maxBank, int index, int? maxIndex)
        {
            return GetFunctionGroupSpecifiers(regularity, (int?)bank, (int?)maxBank, index, maxIndex);
        }

        /// <summary>
        /// Function group mapped to the specified amount of NoFunction calls.
        /// </summary>
        /// <param name="numNoFunctions">Amount of NoFunction calls.</param>
        /// <returns>Function group holding the requested number of NoFunction calls.</returns>
        protected static FunctionGroup GetNoFunctionGroup(int numNoFunctions)
        {
            // Cached groups are shared across every caller asking for the same count, so a
            // returned group must not be altered.
            FunctionGroup result;

            lock (rootLock)
            {
                // Checking and adding inside one lock keeps two threads from both building a group
                // for the same count, which would make Dictionary.Add throw on the duplicate key.
                if (!rootNode.TryGetValue(numNoFunctions, out result)) {
                    // The count is part of the group name, so each cached size has its own name,
                    // e.g. "NoFunctionsGroup3" for three slots.
                    result = new FunctionGroup("NoFunctionsGroup" + numNoFunctions, AssignerRegularity.All, 0, 0);
                    // A count of zero or less adds no functions and caches an empty group under
                    // that count.
                    for (int i = 0; i < numNoFunctions; i++)
                        result.AddFunction(NoFunctionId);
                    rootNode.Add(numNoFunctions, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Produce a collection of function group specifiers which span a full range of regularity
        /// numbers.
        /// </summary>
        /// <param name="regularity">AssignerRegularity of the required function groups.</param>
        /// <param name="minRegular">Regular number of first group.</param>
        /// <param name="maxRegular">Regular number of last group.</param>
        /// <param name="minIndex">Index number of first group.</param>
        /// <param name="maxIndex">Index number of last group.</param>
        /// <returns>Collection of function group specifiers which contain regularity and index
        /// range and an increasing series of regularity numbers.</returns>
        protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(AssignerRegularity regularity, int? minRegular = null, int? maxRegular = null, int minIndex = 0, int? maxIndex = null)
        {
            var minReg = minRegular ?? AssignerRegularityHelper.Min(regularity);
            var maxReg = maxRegular ?? AssignerRegularityHelper.Max(regularity);
            var rangeLength = 1 + maxReg - minReg;

            return GetFunctionGroupSpecifiers(regularity, Enumerable.Range(minReg, rangeLength), minIndex, maxIndex);
        }
        #endregion

        /// <summary>
        /// Order matters: helper functions are built before control and function groups that may
        /// refer to them, and selection functions come last so they can use the finished groups.
        /// </summary>
        public void BuildGroups()
        {
            BuildHelperFunctions();
            BuildControlGroups();
            BuildFunctionGroups();
            BuildSelectionFunctions();
        }

        #region protected methods

        /// <summary>
        /// Build required functions which are not part of normal assignment e.g. No Function, LED On
        /// etc.
        /// </summary>
        protected virtual void BuildHelperFunctions()
        {}

        /// <summary>
        /// Write all ControlGroups into the Assigner MembershipGroupMapper.
        /// </summary>
        protected abstract void BuildControlGroups();

        /// <summary>
        /// Write all FunctionGroups into the Assigner MembershipGroupMapper.
        /// </summary>
        protected abstract void BuildFunctionGroups();

        /// <summary>
        /// For any function groups which define special assignment behaviours.
        /// </summary>
        protected virtual void BuildSelectionFunctions()
        { }
        #endregion
    }
}
