/*
 * Builds a tree of functions and contained groups and pushes it onto control groups. A group is
 * filled first: function ids in order, then contained groups listed in a manifest as ids or
 * objects, some under swap point names. On first need the manifest is resolved once into a fixed
 * array and dropped, after which no groups can be added; once a control group is registered, no
 * functions can be added. Registering sends function i to control i, then pairs contained control
 * and function groups by position through GroupManager. Swap replaces one contained group and
 * repeats that pairing. Content is guarded by GroupManager.GroupContentLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Every instance, the shared blank one included, hands itself to GroupManager in its
    /// constructor. Subclasses change which ids reach controls by overriding MapFunctionId.
    /// </summary>
    public class FunctionGroup
    {
        //////////////////////////////////////////////////////////////////////////////////////
        //
        // Static Members
        //

        private static readonly NetworkFunctionId _noFunctionId = new NetworkFunctionId(AssignerLib.CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.Internal);
        public static readonly FunctionGroupId BlankFunctionGroupId = new FunctionGroupId("BlankFunctionGroup", AssignerRegularity.Unassignable, 0, 0);
        /// <summary>
        /// A single shared blank instance, recognised by reference. Assigned to a control group, it
        /// puts the no-function id on its controls and gives the blank group to each contained
        /// control group, whatever the counts.
        /// </summary>
        private static readonly FunctionGroup BlankFunctionGroup = new FunctionGroup(BlankFunctionGroupId);

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("FunctionGroup");

        //
        // End Static members
        //
        //////////////////////////////////////////////////////////////////////////////////////

        private readonly FunctionGroupId _functionGroupId;
        /// <summary>
        /// Function ids in assignment order: entry i goes to control i of each registered control
        /// group.
        /// </summary>
        private readonly List<NetworkFunctionId> functionIdCache = new List<NetworkFunctionId>();

        /// <summary>
        /// One pending contained group: either an id to look up when the manifest is resolved, or a
        /// group object used as it is.
        /// </summary>
        private class ManifestEntry
        {
            public FunctionGroupId FunctionGroupId;
            public FunctionGroup FunctionGroupInstance;
        }

        /// <summary>
        /// Non-null only while the group is being built. It is set to null once resolved, which
        /// also blocks further AddFunctionGroup calls.
        /// </summary>
        private List<ManifestEntry> _manifest = new List<ManifestEntry>();
        private readonly List<ControlGroup> _registeredControlGroups = new List<ControlGroup>();
        /// <summary>
        /// Maps a swap point name to its position among the contained groups. It is created on the
        /// first named group and stays null if there is none.
        /// </summary>
        private Dictionary<string, int> _swapPointNames;
        /// <summary>
        /// Resolved contained groups, null until the manifest is resolved. An entry is null when
        /// its id was not found or when null was swapped in.
        /// </summary>
        private FunctionGroup[] _functionGroups;

        public FunctionGroup(FunctionGroupId functionGroupId)
        {
            _functionGroupId = functionGroupId;
            Singleton<GroupManager>.Instance.AddFunctionGroup(this);
        }

        public FunctionGroup(string name, AssignerRegularity regularity, int regular, int index) : this(new FunctionGroupId(name, regularity, regular, index))
        {
        }

        /// <summary>
        /// Regular and index 0 (167's status bar function groups).
        /// </summary>
        public FunctionGroup(string name, AssignerRegularity regularity) : this(name, regularity, 0, 0)
        {
        }

        /// <summary>
        /// A group named only: the name's group id (regularity All, regular 0, index 0), as 026's control tile groups
        /// build their system, context and test groups.
        /// </summary>
        public FunctionGroup(string name) : this(new FunctionGroupId(name))
        {
        }

        /// <summary>
        /// A group of a name and regularity, with its regular and index under the names the main screen's groups
        /// (026) give them: the regular (or the channel) and the screen index. Any left out is 0.
        /// </summary>
        public FunctionGroup(string name, AssignerRegularity regularity, int? regular = null, int? channel = null, int? screenIndex = null)
            : this(name, regularity, regular ?? channel ?? 0, screenIndex ?? 0)
        {
        }

        /// <summary>
        /// The same shared no-function id for every group.
        /// </summary>
        public NetworkFunctionId NoFunctionId { get { return _noFunctionId; } }

        public FunctionGroupId Id { get { return _functionGroupId; } }

        public int NumFunctions { get { return functionIdCache.Count; } }

        public int NumFunctionGroups
        {
            get
            {
                lock (GroupManager.GroupContentLock)
                {
                    // Counts manifest entries before resolution and array slots after it; the two
                    // agree, since resolution keeps one slot per entry.
                    return _functionGroups == null ? _manifest.Count : _functionGroups.Length;
                }
            }
        }

        public IEnumerable<FunctionGroupId> GetContainedFunctionGroupIds()
        {
            // Yields a null id for a slot whose group is missing. Before resolution it gives the
            // object's id where an object was added, else the stored id. The sequence is lazy and
            // is read outside the lock.
            if (NumFunctionGroups == 0) return Enumerable.Empty<FunctionGroupId>();
            if (_functionGroups != null) return _functionGroups.Select(fg => fg?.Id);
            return _manifest.Select(swapEntry => swapEntry.FunctionGroupInstance != null ? swapEntry.FunctionGroupInstance.Id : swapEntry.FunctionGroupId);
        }

        public string GetSwapPointKeyForIndex(int index)
        {
            if (_swapPointNames != null)
            {
                // Each added group gets a fresh position and duplicate names are refused, so at
                // most one name can match. No match, or no swap points at all, gives an empty
                // string.
                foreach (var kvp in _swapPointNames.Where(kvp => kvp.Value == index))
                {
                    return kvp.Key;
                }
            }
            return string.Empty;
        }

        public Dictionary<string, int> GetSwapPoints()
        {
            // Returns the live dictionary, or null when no swap point was ever added.
            return _swapPointNames;
        }

        public IEnumerable<NetworkFunctionId> GetFunctionIds()
        {
            // Lazily mapped through MapFunctionId, so a subclass's mapping is applied when the
            // result is enumerated.
            return GetMappedFunctionIds();
        }

        public IEnumerable<ControlGroup> GetControlGroups()
        {
            return _registeredControlGroups;
        }

        [Conditional("DEBUG")]
        private void DetachForm()
        {
        }

        public FunctionGroup AddFunction(string functionName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, AssignerFunctionLocation location = AssignerFunctionLocation.Internal)
        {
            // Missing parts come from this group's id. In a group whose id has regular 2 and index
            // 1, AddFunction("Gain") gives an Internal function "Gain" with that regularity,
            // regular 2 and index 1.
            AddFunction(new NetworkFunctionId(functionName, regularity ?? this.Id.Regularity, regular ?? this.Id.Regular, index ?? this.Id.Index, location));
            return this;
        }

        /// <summary>
        /// The function of a name at this group's regularity, regular and index, at the location given (134's quick
        /// control label groups name it functionLocation).
        /// </summary>
        public FunctionGroup AddFunction(string functionName, AssignerFunctionLocation functionLocation)
        {
            return AddFunction(functionName, null, null, null, functionLocation);
        }

        public FunctionGroup AddFunction(NetworkFunctionId functionId)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Functions are refused once any control group is registered, since assignment has
                // already paired them with controls by position. The refusal is only traced, and
                // the call still returns this for chaining.
                if (_registeredControlGroups.Count > 0)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "Cannot add {0} to group {1} as group already assigned", functionId, Id);
                    return this;
                }
                // Stored through NetworkFunctionId.Intern rather than as given.
                functionIdCache.Add(NetworkFunctionId.Intern(functionId));
            }
            return this;
        }

        public FunctionGroup AddFunction(FunctionId functionId)
        {
            // A bare FunctionId is taken as an Internal function.
            AddFunction(new NetworkFunctionId(functionId, AssignerFunctionLocation.Internal));
            return this;
        }

        public FunctionGroup AddFunctionGroup(string functionGroupName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, string swapPoint = null)
        {
            // Missing regularity, regular and index are taken from this group's id, as in
            // AddFunction.
            AddFunctionGroup(new FunctionGroupId(functionGroupName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index), swapPoint);
            return this;
        }

        public FunctionGroup AddFunctionGroup(FunctionGroupId functionGroupId, string swapPoint = null)
        {
            InternalAddContainedGroup(functionGroupId, null, swapPoint);
            return this;
        }

        public FunctionGroup AddFunctionGroup(FunctionGroup functionGroup, string swapPoint = null)
        {
            InternalAddContainedGroup(null, functionGroup, swapPoint);
            return this;
        }

        public FunctionGroup AddBlankFunctionGroup(string swapPoint = null)
        {
            // The shared blank group is added as a real entry, so it takes up a position and can
            // sit under a swap point.
            InternalAddContainedGroup(null, BlankFunctionGroup, swapPoint);
            return this;
        }

        private void InternalAddContainedGroup(FunctionGroupId functionGroupId, FunctionGroup functionGroup, string swapPoint)
        {
            lock (GroupManager.GroupContentLock)
            {
                // After resolution the array is fixed, so a new group is refused and only traced.
                if (_manifest == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "Cannot add group {0} to group {1} as it has already been processed.", functionGroupId ?? functionGroup.Id, Id);
                    return;
                }

                _manifest.Add(new ManifestEntry { FunctionGroupId = functionGroupId, FunctionGroupInstance = functionGroup });
                if (swapPoint != null)
                {
                    if (_swapPointNames == null)
                    {
                        _swapPointNames = new Dictionary<string, int>();
                    }
                    // The swap point names the entry just added, so the third group added, named
                    // or not, gets position 2.
                    int index = _manifest.Count - 1;
                    try
                    {
                        // A duplicate name throws here. The group stays added, but the name keeps
                        // its earlier position.
                        _swapPointNames.Add(swapPoint, index);
                    }
                    catch (ArgumentException)
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to add swap point {0} to FunctionGroup {1} as it's a duplicate.", swapPoint, Id);
                    }
                }
            }
        }

        private IEnumerable<NetworkFunctionId> GetMappedFunctionIds()
        {
            return functionIdCache.Select(MapFunctionId);
        }

        private static bool IsBlankFunctionGroup(FunctionGroup functionGroup)
        {
            // Compares by reference with the shared blank instance.
            return functionGroup == BlankFunctionGroup;
        }

        private bool IsBlankFunctionGroup()
        {
            return IsBlankFunctionGroup(this);
        }

        internal void RegisterControlGroup(ControlGroup controlGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                // The control group is recorded first, under the lock, so AddFunction is refused
                // from here on; the assignment itself runs outside the lock.
                _registeredControlGroups.Add(controlGroup);
            }
            DoRegistrationInOrder(controlGroup);
        }

        internal void UnregisterControlGroup(ControlGroup controlGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Only forgets the control group; nothing already sent to its controls is undone.
                _registeredControlGroups.Remove(controlGroup);
            }
        }

        internal void RegisterAssignment(ControlGroup controlGroup)
        {
            bool blankFunctionGroup = this.IsBlankFunctionGroup();
            // Counts must match, except for the blank group: 4 functions against 3 controls
            // assigns nothing and only traces.
            if (NumFunctions != controlGroup.NumControls && !blankFunctionGroup)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} has {1} Function(s), ControlGroup {2} needs {3}", Id, NumFunctions, controlGroup.Id, controlGroup.NumControls);
                return;
            }
            // A disconnected control group gets no functions, but DoRegistrationInOrder still goes
            // on to its contained groups.
            if (!controlGroup.DisconnectedFromControls)
            {
                var controlIds = controlGroup.ChangeAssistant();
                // The ids are mapped once into an array, so control i can index mapped function i
                // directly.
                var functionIdsArray = blankFunctionGroup ? null : GetMappedFunctionIds().ToArray();
                for (int i = 0; i < controlIds.Count; ++i)
                {
                    var controlId = controlIds[i];
                    // Controls for which ControlGroup.TestNode is true are skipped.
                    if (!ControlGroup.TestNode(controlId))
                    {
                        Singleton<GroupManager>.Instance.GroupContentAssigner.FormatPciture(controlId, blankFunctionGroup ? _noFunctionId : functionIdsArray[i]);
                    }
                }
            }
        }

        private void RegisterContainedGroups(ControlGroup controlGroup)
        {
            // Resolving here ends the manifest, so after the first registration no contained
            // groups can be added.
            EnsureFunctionGroups();
            bool blankFunctionGroup = this.IsBlankFunctionGroup();
            // Same count rule as for functions, with the blank group again excepted.
            if (NumFunctionGroups != controlGroup.NumControlGroups && !blankFunctionGroup)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} has {1} group(s), ControlGroup {2} needs {3}", Id, NumFunctionGroups, controlGroup.Id, controlGroup.NumControlGroups);
                return;
            }
            IReadOnlyList<ControlGroup> containedControlGroups = controlGroup.EnableDatabase();
            if (blankFunctionGroup)
            {
                foreach (var containedControlGroup in containedControlGroups)
                {
                    Singleton<GroupManager>.Instance.Assign(containedControlGroup, BlankFunctionGroup);
                }
            }
            else
            {
                // Pairs the two lists by position; Zip stops at the shorter sequence.
                var containedNetworkGroupMappings = containedControlGroups.Zip(_functionGroups, (containedControlGroup, functionGroup) => (containedControlGroup: containedControlGroup, functionGroup: functionGroup));
                bool missingControl = false;
                bool missingFunction = false;
                foreach (var containedNetworkGroupMapping in containedNetworkGroupMappings)
                {
                    // A pair with a null side is skipped rather than failing, and all such pairs
                    // are reported together in one trace after the loop.
                    if (containedNetworkGroupMapping.containedControlGroup == null)
                    {
                        missingControl = true;
                        continue;
                    }
                    if (containedNetworkGroupMapping.functionGroup == null)
                    {
                        missingFunction = true;
                        continue;
                    }

                    Singleton<GroupManager>.Instance.Assign(containedNetworkGroupMapping.containedControlGroup, containedNetworkGroupMapping.functionGroup);
                }

                if (missingControl || missingFunction)
                {
                    // Names the missing side or sides; if both were missing, the message reads
                    // "Missing Function and Control Group(s)".
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "Missing {0} Group(s) whilst assigning {1} to {2}", missingControl ? (missingFunction ? "Function and Control" : "Control") : "Function", Id, controlGroup.Id);
                }
            }
        }

        private void DoRegistrationInOrder(ControlGroup controlGroup)
        {
            // Functions go to the control group's own controls before the contained groups are
            // paired.
            RegisterAssignment(controlGroup);
            RegisterContainedGroups(controlGroup);
        }

        private void ReprocessRegisteredControlGroups()
        {
            // Only the contained groups are run again, since a swap changes nothing about this
            // group's own functions.
            foreach (var controlGroup in _registeredControlGroups)
            {
                RegisterContainedGroups(controlGroup);
            }
        }

        /// <summary>
        /// Re-sends the mapped function ids to every registered control group, so a change in what
        /// MapFunctionId returns reaches the controls.
        /// </summary>
        protected void ApplyContainedFunctionsToAllControlGroups()
        {
            foreach (var controlGroup in _registeredControlGroups)
            {
                RegisterAssignment(controlGroup);
            }
        }

        public void Swap(string swapPoint, FunctionGroup newContainedGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Needs at least one named swap point. An unknown name is traced and changes
                // nothing.
                if (_swapPointNames == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} doesn't contain any SwapPoints, so failed to find SwapPoint \"{1}\"", Id, swapPoint);
                    return;
                }

                int index;
                if (!_swapPointNames.TryGetValue(swapPoint, out index))
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "Swap failed to find SwapPoint \"{0}\" in FunctionGroup {1}", swapPoint, Id);
                    return;
                }

                // A null group is traced but still stored. On reprocessing, its pair is then
                // skipped and reported as a missing Function group.
                if (newContainedGroup == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "Swapping NULL into SwapPoint \"{0}\" of group {1}", swapPoint, Id);
                }
                // The manifest must be resolved before a slot can be replaced. GroupContentLock is
                // taken with the lock statement, which is re-entrant, so taking it again in
                // ConstructFromSwapList doesn't block.
                EnsureFunctionGroups();
                // Swapping in the group already in the slot does no work. Otherwise every
                // registered control group has its contained groups paired again, still under the
                // lock.
                if (_functionGroups[index] != newContainedGroup)
                {
                    _functionGroups[index] = newContainedGroup;
                    ReprocessRegisteredControlGroups();
                }
            }
        }

        public void Swap(string swapPoint, FunctionGroupId newContainedGroupId)
        {
            // If the id is not found, null is passed on, and the slot is emptied as in the other
            // overload.
            var functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(newContainedGroupId);
            if (functionGroup == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Swap failed to find specified FunctionGroup: {0}", newContainedGroupId);
            }
            Swap(swapPoint, functionGroup);
        }

        protected virtual NetworkFunctionId MapFunctionId(NetworkFunctionId functionIdFromGroup)
        {
            // Identity by default; subclasses override it to change what reaches the controls.
            return functionIdFromGroup;
        }

        private void ConstructFromSwapList()
        {
            lock (GroupManager.GroupContentLock)
            {
                // The null check inside the lock makes resolution run once; a second caller finds
                // nothing left to resolve.
                if (_manifest != null)
                {
                    // resolve contained function groups
                    int numManifestEntries = this._manifest.Count;
                    this._functionGroups = new FunctionGroup[numManifestEntries];
                    for (int manifestIndex = 0; manifestIndex < numManifestEntries; ++manifestIndex)
                    {
                        var fileEntry = _manifest[manifestIndex];
                        var functionGroup = fileEntry.FunctionGroupInstance;
                        if (functionGroup == null)
                        {
                            // Ids are looked up at resolution time, so the group an id names must
                            // be known to GroupManager by then. A miss leaves a null slot.
                            functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(fileEntry.FunctionGroupId);
                            if (functionGroup == null)
                            {
                                TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find FunctionGroup {0}", fileEntry.FunctionGroupId);
                            }
                        }
                        _functionGroups[manifestIndex] = functionGroup;
                    }

                    // we are done, switch to normal runtime mode
                    _manifest = null;
                }
            }
        }

        private void EnsureFunctionGroups()
        {
            // Checked outside the lock; ConstructFromSwapList repeats the check inside it.
            if (_functionGroups == null)
            {
                ConstructFromSwapList();
            }
        }

        protected internal virtual void ShowInfo()
        {
            // Prints only the runtime type here; subclasses can print more.
            Console.WriteLine("FunctionGroup Type: {0}", GetType());
        }

        internal void ShowControlGroups()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Currently assigned to ControlGroup(s):");
                if (!_registeredControlGroups.Any())
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    foreach (var controlGroup in _registeredControlGroups)
                    {
                        Console.WriteLine(" {0}", controlGroup.Id);
                    }
                }
            }
        }

        internal void FunctionIdShow()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Contains Functions:");
                if (!functionIdCache.Any())
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    foreach (var functionId in functionIdCache)
                    {
                        Console.WriteLine(" {0}", functionId);
                        // The mapped id is printed only when it differs from the stored one.
                        if (!functionId.Equals(MapFunctionId(functionId)))
                        {
                            Console.WriteLine("  (mapped to {0})", MapFunctionId(functionId));
                        }
                    }
                }

                Console.WriteLine();
                Console.WriteLine("Contains Function Groups:");
                // Printing the contained groups resolves the manifest, so after this no more
                // groups can be added.
                EnsureFunctionGroups();
                if (!_functionGroups.Any())
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    for (int functionGroupIndex = 0; functionGroupIndex < _functionGroups.Length; ++functionGroupIndex)
                    {
                        var functionGroup = _functionGroups[functionGroupIndex];
                        string swapString = string.Empty;
                        if (_swapPointNames != null && _swapPointNames.Any(kvp => kvp.Value == functionGroupIndex))
                        {
                            var swapKvp = _swapPointNames.First(kvp => kvp.Value == functionGroupIndex);
                            swapString = " (SwapPoint \"" + swapKvp.Key + "\")";
                        }
                        // A missing group prints as MISSING.
                        Console.WriteLine(" {0}{1}", functionGroup?.Id?.ToString() ?? "MISSING", swapString);
                    }
                }
            }
        }

        internal void ShowSwapPoints()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Contains Swap Points:");
                if (_swapPointNames == null || !_swapPointNames.Any())
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    // Resolves the manifest too, but only when there are swap points to print. A
                    // null slot prints as empty text.
                    EnsureFunctionGroups();
                    foreach (var swapKvp in _swapPointNames)
                    {
                        Console.WriteLine(" \"{0}\", pos {1}, currently {2}", swapKvp.Key, swapKvp.Value, _functionGroups[swapKvp.Value]);
                    }
                }
            }
        }

        public override string ToString()
        {
            // The text is the runtime type name followed by the id, for example
            // "PRIRORA.AssignerGroups.FunctionGroup ID: ...".
            var builder = new StringBuilder(base.ToString(), 128);
            builder.Append(" ID: ").Append(Id);
            return builder.ToString();
        }
    }
}
