/*
 * Keeps the stored console path configuration: path pools, per-type path details, one path
 * collection per path type, and matrices when the options enable them. The constructor builds
 * pools first, then path types (each wired to its pool's in-use limit), then one collection per
 * path type. Editors receive copies from ClonePathCollections and ClonePathPools, and ApplyUpdates
 * compares edited copies against stored values and issues update requests between SignalStart and
 * SignalEnd on the shared ConsoleConfigManagerClient. Load binds path types, pools and selected
 * path statistics into an assigner scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;


namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class ConsoleConfigBackingData : UIFramework.ViewModel
    {
        /// <summary>
        /// Shared by all instances; used here only to log path-count mismatches found in
        /// ApplyUpdates.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ConsoleConfigBackingData");

        /// <summary>
        /// The same progress object goes to the matrices, to every collection's ConfigurePaths and
        /// to the manager client singleton.
        /// </summary>
        private readonly ApplyProgress applyProgress;

        private List<BackingDataPathPoolViewModel> pathPools;
        private List<PathTypeDetailsViewModel> pathTypes;

        /// <summary>
        /// Rebuilt by RefreshPathCollections with one entry per item in pathTypes; Add would throw
        /// if two path types shared a name.
        /// </summary>
        private Dictionary<ConsoleConfigurationUtils.PathTypeName, BackingDataPathCollectionViewModel> pathCollections;
        /// <summary>
        /// Null unless Options.HasMatrices was set when the constructor ran.
        /// </summary>
        private BackingDataMatricesViewModel matrices;

        public Dictionary<ConsoleConfigurationUtils.PathTypeName, BackingDataPathCollectionViewModel> PathCollections
        {
            get => pathCollections;
            private set => pathCollections = value;
        }

        public BackingDataMatricesViewModel Matrices
        {
            get => matrices;
            private set => matrices = value;
        }


        /// <summary>
        /// The optional creator lets the caller supply its own PathTypeDetailsViewModel instances;
        /// without it they are constructed directly. Pools must exist before path types because
        /// GetPool searches pathPools, and path types must exist before collections are built from
        /// them.
        /// </summary>
        public ConsoleConfigBackingData(ApplyProgress feedback,
            ICreatesPathTypeDetailsViewModel pathTypeDetailsVmCreator = null)
            : base()
        {
            applyProgress = feedback;

            if (Options.Options.HasMatrices)
            {
                Matrices = new BackingDataMatricesViewModel(feedback);
            }

            InitializePathPools();
            InitializePathTypes(pathTypeDetailsVmCreator);
            RefreshPathCollections();

            // The client keeps this progress object; ApplyUpdates later calls SignalStart and
            // SignalEnd on the same singleton.
            Singleton<ConsoleConfigManagerClient>.Instance.SetApplyProgress(applyProgress);
        }


        /// <summary>
        /// Creates one pool per map entry; the key becomes the pool's name and the value its list
        /// of belonging path type names.
        /// </summary>
        private void InitializePathPools()
        {
            pathPools = new List<BackingDataPathPoolViewModel>();

            foreach (var pathPoolToPathTypeNames in
                ConsoleConfigurationUtils.PathTypesToPathPoolMap())
            {
                pathPools.Add(new BackingDataPathPoolViewModel(pathPoolToPathTypeNames.Key,
                    pathPoolToPathTypeNames.Value));
            }
        }

        /// <summary>
        /// For each path type, creates its details view model and subscribes it to its pool's
        /// MaxAvailableInUsePaths changes, so a changed pool limit reaches every path type in that
        /// pool. Path types that no pool lists get no subscription.
        /// </summary>
        private void InitializePathTypes(ICreatesPathTypeDetailsViewModel pathTypeDetailsVmCreator = null)
        {
            pathTypes = new List<PathTypeDetailsViewModel>();

            foreach (var theTypeName in ConsoleConfigurationUtils.AllPathTypeNames())
            {
                var vm = (pathTypeDetailsVmCreator == null)
                    ? new PathTypeDetailsViewModel(theTypeName)
                    : pathTypeDetailsVmCreator.CreatePathTypeDetailsViewModel(theTypeName);

                pathTypes.Add(vm);

                var relevantPool = GetPool(theTypeName);

                if (relevantPool != null)
                {
                    relevantPool.MaxAvailableInUsePaths.IntValueChanged +=
                        vm.MaxAvailableInUsePathsChanged;
                }
            }
        }

        /// <summary>
        /// Returns the first pool in list order that lists the type, or null when none does; a type
        /// listed in two pools is tied only to the first.
        /// </summary>
        private BackingDataPathPoolViewModel GetPool(ConsoleConfigurationUtils.PathTypeName theTypeName)
        {
            return pathPools.FirstOrDefault(
                pool => pool.BelongingPathTypesByName.Contains(theTypeName));
        }

        /// <summary>
        /// Each collection is built from its path type details and configured with the progress
        /// object before it is stored under the type name.
        /// </summary>
        private void RefreshPathCollections()
        {
            PathCollections = new Dictionary<ConsoleConfigurationUtils.PathTypeName, BackingDataPathCollectionViewModel>();

            foreach (var pathTypeDetails in pathTypes)
            {
                var pathCollectionViewModel = new BackingDataPathCollectionViewModel(pathTypeDetails);

                pathCollectionViewModel.ConfigurePaths(applyProgress);
                PathCollections.Add(pathTypeDetails.TypeName, pathCollectionViewModel);
            }
        }

        /// <summary>
        /// Makes editable copies: each backing collection is wrapped in a new
        /// PathCollectionViewModel tied to the given selector and console configuration view model,
        /// under the same key.
        /// </summary>
        public Dictionary<ConsoleConfigurationUtils.PathTypeName, PathCollectionViewModel> ClonePathCollections(
            PathCollectionSelectorViewModel pathCollectionSelectorViewModel,
            ConsoleConfigurationViewModel theConsoleConfigurationViewModel)
        {
            return PathCollections.ToDictionary(entry => entry.Key,
                entry => new PathCollectionViewModel(
                    entry.Value, pathCollectionSelectorViewModel, theConsoleConfigurationViewModel));
        }

        /// <summary>
        /// One PathPoolViewModel per backing pool, in the same order as pathPools.
        /// </summary>
        public List<PathPoolViewModel> ClonePathPools()
        {
            return new List<PathPoolViewModel>(
                pathPools.Select(pool => new PathPoolViewModel(pool)).ToList());
        }
        
        /// <summary>
        /// Copies each edited collection with the single-argument PathCollectionViewModel
        /// constructor, so the comparisons in ApplyUpdates read from this copy while pending-change
        /// flags are still cleared on the caller's originals.
        /// </summary>
        private Dictionary<ConsoleConfigurationUtils.PathTypeName, PathCollectionViewModel> CloneUpdatedCollections(
            Dictionary<ConsoleConfigurationUtils.PathTypeName, PathCollectionViewModel> updatedPathCollectionsByPathTypeName)
        {
            var updatedClonedCollections = new Dictionary<ConsoleConfigurationUtils.PathTypeName, PathCollectionViewModel>(
                updatedPathCollectionsByPathTypeName.Count);

            foreach (var pathCollection in updatedPathCollectionsByPathTypeName)
            {
                updatedClonedCollections.Add(pathCollection.Key, new PathCollectionViewModel(pathCollection.Value));
            }

            return updatedClonedCollections;
        }

        /// <summary>
        /// Returns null when no pool has that name.
        /// </summary>
        public BackingDataPathPoolViewModel GetPathPool(ConsoleConfigurationUtils.PathPoolName name)
        {
            return pathPools.FirstOrDefault(pool => pool.Name == name);
        }

        /// <summary>
        /// Unlike GetPathPool, First throws InvalidOperationException when no path type has the
        /// name.
        /// </summary>
        public PathTypeDetailsViewModel GetPathTypeByName(ConsoleConfigurationUtils.PathTypeName name)
        {
            return pathTypes.First(pathType => pathType.TypeName == name);
        }

        /// <summary>
        /// Returns true when any update request was issued or any numbering map changed. A first
        /// pass requests DSP removal and No-format resets and sorts format changes; shrinking
        /// formats are then applied before growing ones, and recycled paths are re-sent; a second
        /// pass requests feed type, name, DSP and bus-control changes and the numbering maps.
        /// </summary>
        public bool ApplyUpdates(
            Dictionary<ConsoleConfigurationUtils.PathTypeName,
                PathCollectionViewModel> updatedPathCollectionsByPathTypeName,
            MatricesViewModel updatedMatrices)
        {
            bool result = false;
            bool pathOrderChanged = false;
            
            var updatedClonedCollections = CloneUpdatedCollections(updatedPathCollectionsByPathTypeName);

            // All requests below are issued between this call and SignalEnd on the same client.
            Singleton<ConsoleConfigManagerClient>.Instance.SignalStart();

            if (Options.Options.IsLiveFamily)
            {
                // The compound OR keeps result true once any step has set it.
                result |= Matrices.ApplyMatricesUpdates(updatedMatrices.Matrices);
            }

            List<Tuple<PathInstanceViewModel, PathInstanceViewModel>> pathsWithShrinkingFormat = new List<Tuple<PathInstanceViewModel, PathInstanceViewModel>>();
            List<Tuple<PathInstanceViewModel, PathInstanceViewModel>> pathsWithGrowingFormat = new List<Tuple<PathInstanceViewModel, PathInstanceViewModel>>();
            Dictionary<PathInstanceViewModel, PathInstanceViewModel> pathsWithFormatChangeToOrFromNoFormat = new Dictionary<PathInstanceViewModel, PathInstanceViewModel>();

            foreach (
                var pathCollectionEntry in PathCollections)
            {
                var storedCollection = pathCollectionEntry.Value;
                // Every stored path type must have a matching key in the updated dictionary, or
                // the indexer throws KeyNotFoundException.
                var updatedCollection = updatedClonedCollections[pathCollectionEntry.Key];

                for (int pathIndex = 0; pathIndex < storedCollection.PathsList.Count; pathIndex++)
                {
                    // The count check sits inside the per-path loop, so a mismatched collection
                    // logs one message per stored path and updates none of them here.
                    if (storedCollection.PathsList.Count == updatedCollection.PathsList.Count)
                    {
                        if (storedCollection.PathsType.IsDspApplicable)
                        {
                            if (updatedCollection.PathsList[pathIndex].HasNoDsp !=
                                storedCollection.PathsList[pathIndex].StorageHasNoDsp.StoredValue)
                            {
                                var updatedHasNoDsp = updatedCollection.PathsList[pathIndex].HasNoDsp;

                                // In this pass only a change to HasNoDsp true is requested,
                                // without force; a change to false waits for the second pass,
                                // after the format requests. Example: stored false and updated
                                // true gives an immediate request.
                                if (updatedHasNoDsp != null && updatedHasNoDsp.Value)
                                {
                                    storedCollection.PathsList[pathIndex].RequestUpdateHasNoDsp(
                                        updatedHasNoDsp.Value, false);
                                    result = true;
                                }
                            }
                        }

                        if (storedCollection.PathsType.HasFormat)
                        {
                            // NumMap is read at pathIndex + 1, so its first entry is not tied to a
                            // path; a -1 at that position resets the path to NoFormatId at once,
                            // outside the growing and shrinking lists.
                            if (updatedCollection.NumMap[pathIndex + 1] == -1)
                            {
                                storedCollection.PathsList[pathIndex].RequestUpdateFormat(
                                    FormatId.NoFormatId,
                                    updatedCollection.PathsList[pathIndex].HasNoDsp ?? false);
                            }
                            else if (updatedCollection.PathsList[pathIndex].Format != null)
                            {
                                if (!Equals(updatedCollection.PathsList[pathIndex].Format,
                                    storedCollection.PathsList[pathIndex].StorageFormat.StoredValue))
                                {
                                    result = true;
                                    // Equal component counts count as growing. Example: stored 2
                                    // components and updated 6 gives growing; stored 6 and updated
                                    // 2 gives shrinking.
                                    if (updatedCollection.PathsList[pathIndex].Format.NumComponents >=
                                        storedCollection.PathsList[pathIndex].StorageFormat.StoredValue.NumComponents)
                                    {
                                        pathsWithGrowingFormat.Add(
                                            new Tuple<PathInstanceViewModel, PathInstanceViewModel>(
                                                storedCollection.PathsList[pathIndex],
                                                updatedCollection.PathsList[pathIndex]));
                                    }

                                    if (updatedCollection.PathsList[pathIndex].Format.NumComponents <
                                        storedCollection.PathsList[pathIndex].StorageFormat.StoredValue.NumComponents)
                                    {
                                        pathsWithShrinkingFormat.Add(
                                            new Tuple<PathInstanceViewModel, PathInstanceViewModel>(
                                                storedCollection.PathsList[pathIndex],
                                                updatedCollection.PathsList[pathIndex]));
                                    }
                                }
                                else if (updatedCollection.PathsList[pathIndex].WasRecycled)
                                {
                                    pathsWithFormatChangeToOrFromNoFormat.Add(storedCollection.PathsList[pathIndex],
                                        new PathInstanceViewModel(updatedCollection.PathsList[pathIndex]));
                                }
                            }
                        }
                        else if (Options.Options.IsLiveFamily)
                        {
                            // For path types without a format in the live family, compares the
                            // total instance counters of the stored and edited collections; this
                            // runs once per path in the loop.
                            var pathTypeName = pathCollectionEntry.Key;
                            var storedNumPaths = PathCollections[pathTypeName].StatisticsManager.CollectionStatistics
                                .TotalInstancesCounter;

                            if (!storedNumPaths.Equals(updatedClonedCollections[
                                    pathTypeName].StatisticsManager.CollectionStatistics.TotalInstancesCounter))
                            {
                                result = true;
                                PathCollections[pathTypeName].StatisticsManager.CollectionStatistics
                                    .RequestSetNumberOfPathsUsed(updatedClonedCollections[pathTypeName]
                                        .StatisticsManager.CollectionStatistics.TotalInstancesCounter);
                            }
                        }
                    }
                    else
                    {
                        traceSource.TraceInformation(
                            "The number of paths in the collection ({0}) provided is not equal to the number of paths saved on the server.",
                            storedCollection.PathsType.TypeName);
                    }
                }
            }

            // Every shrinking request is issued before any growing request.
            foreach (var pathsWithFormatChange in pathsWithShrinkingFormat)
            {
                pathsWithFormatChange.Item1.RequestUpdateFormat(
                    pathsWithFormatChange.Item2.Format,
                    pathsWithFormatChange.Item2.HasNoDsp ?? false);
            }

            foreach (var pathsWithFormatChange in pathsWithGrowingFormat)
            {
                pathsWithFormatChange.Item1.RequestUpdateFormat(
                    pathsWithFormatChange.Item2.Format,
                    pathsWithFormatChange.Item2.HasNoDsp ?? false);
            }

            foreach (var pathsWithFormatChange in pathsWithFormatChangeToOrFromNoFormat)
            {
                // The flag passed on is true when the edited HasNoDsp is null or false. Example:
                // HasNoDsp true gives false.
                var hasNoDsp = pathsWithFormatChange.Value.HasNoDsp == null || 
                               !pathsWithFormatChange.Value.HasNoDsp.Value;

                // Sends NoFormatId and then the edited format straight to the assigner, so the
                // format is sent again even though it equals the stored value.
                pathsWithFormatChange.Key.StorageFormat.SendValueToAssigner(
                    new SetFormatValueEventArgs(FormatId.NoFormatId, hasNoDsp));

                pathsWithFormatChange.Key.StorageFormat.SendValueToAssigner(
                    new SetFormatValueEventArgs(pathsWithFormatChange.Value.Format, hasNoDsp));
            }

            // Second pass over the same collections, now per path property.
            foreach (var pathCollectionEntry in PathCollections)
            {
                var key = pathCollectionEntry.Key;
                var storedCollection = pathCollectionEntry.Value;
                var updatedCollection = updatedClonedCollections[key];

                if (storedCollection.PathsList.Count == updatedCollection.PathsList.Count)
                {
                    for (int pathIndex = 0; pathIndex < storedCollection.PathsList.Count; pathIndex++)
                    {
                        var theUpdatedPath = updatedCollection.PathsList[pathIndex];

                        // Recycled paths use the kept copy, and forceAll makes every applicable
                        // request below go out even when the value is unchanged.
                        bool replacedWithFormated =
                            pathsWithFormatChangeToOrFromNoFormat.TryGetValue(
                                storedCollection.PathsList[pathIndex],
                                out PathInstanceViewModel formatedPath);

                        if (replacedWithFormated)
                        {
                            theUpdatedPath = formatedPath;
                        }

                        var forceAll = replacedWithFormated;

                        // The single | evaluates both operands; with bool operands the result
                        // matches ||.
                        if (storedCollection.PathsType.HasFeedPoint &&
                            (theUpdatedPath.FeedType != storedCollection.PathsList[pathIndex].StorageFeedType.StoredValue) |
                            forceAll)
                        {
                            storedCollection.PathsList[pathIndex].RequestUpdateFeedType(
                                theUpdatedPath.FeedType, forceAll);
                            
                            result = true;
                        }

                        if (PathRegularityConfig.HasNameFunction(storedCollection.PathsType.Regularity) &&
                            (theUpdatedPath.Name != storedCollection.PathsList[pathIndex].StorageName.StoredValue) | forceAll)
                        {
                            storedCollection.PathsList[pathIndex].RequestUpdateName(theUpdatedPath.Name, forceAll);
                            
                            result = true;
                        }

                        if (storedCollection.PathsType.IsDspApplicable &&
                            (theUpdatedPath.HasNoDsp !=
                             storedCollection.PathsList[pathIndex].StorageHasNoDsp.StoredValue || forceAll))
                        {
                            // continue also skips the bus-control check and the HasPendingChanges
                            // reset for this path.
                            if (theUpdatedPath.HasNoDsp == null)
                            {
                                continue;
                            }

                            storedCollection.PathsList[pathIndex]
                                .RequestUpdateHasNoDsp((bool) theUpdatedPath.HasNoDsp, forceAll);
                            
                            result = true;
                        }

                        if (storedCollection.PathsType.BusControlAsRoutingDestEnabled &&
                            (theUpdatedPath.BusControlAsRoutingDestEnabled !=
                             storedCollection.PathsList[pathIndex].StorageBusControlAsRoutingDestEnabled.StoredValue ||
                             forceAll))
                        {
                            storedCollection.PathsList[pathIndex].RequestUpdateBusControlAsRoutingDestEnabled(
                                theUpdatedPath.BusControlAsRoutingDestEnabled, forceAll);
                            
                            result = true;
                        }

                        // Clears the flag on the caller's path, not on the internal copy.
                        updatedPathCollectionsByPathTypeName[key].PathsList[pathIndex].HasPendingChanges = false;
                    }

                    // Removes the numbering handlers from the copy, which is only reached when
                    // path counts match.
                    updatedCollection.RemoveNumberingSchemeHandlers();
                }
                else
                {
                    traceSource.TraceInformation(
                        "The number of paths in the collection ({0}) provided is not equal to the number of paths saved on the server.",
                        storedCollection.PathsType.TypeName);
                }

                // Numbering maps are compared even when path counts differ; any difference is
                // requested and counts toward the return value.
                if (!storedCollection.NumMap.SequenceEqual(updatedCollection.NumMap))
                {
                    storedCollection.RequestUpdateNumMap(new PathDisplayNumMapValueEventArgs(updatedCollection.NumMap));
                    pathOrderChanged = true;
                }

                // Edit-mode flags are cleared on the caller's collection whether or not the counts
                // matched.
                updatedPathCollectionsByPathTypeName[pathCollectionEntry.Key].ClearEditModeFlags();
            }

            Singleton<ConsoleConfigManagerClient>.Instance.SignalEnd();
            
            return result || pathOrderChanged;
        }
        /// <summary>
        /// Loads path types, then pools, then the statistics of the VCA collection in the live
        /// family and of the Osc collection when Osc control is supported. Each statistics object
        /// gets its control name before LoadInScope runs, and the dictionary lookups throw if that
        /// path type has no collection.
        /// </summary>
        public void Load(AssignerScope assignerScope)
        {
            foreach (var type in pathTypes)
            {
                type.LoadInScope(assignerScope);
            }

            foreach (var pool in pathPools)
            {
                pool.LoadInScope(assignerScope);
            }

            if (Options.Options.IsLiveFamily)
            {
                PathCollectionStatistics vcaNumPaths =
                    PathCollections[ConsoleConfigurationUtils.PathTypeName.VCA].StatisticsManager.CollectionStatistics;

                if (vcaNumPaths != null)
                {
                    vcaNumPaths.ControlName =
                        "VcaNumPaths";
                }

                PathCollections[ConsoleConfigurationUtils.PathTypeName.VCA].StatisticsManager.LoadInScope(assignerScope);
            }

            if (Options.Options.SupportsOscControl)
            {
                PathCollectionStatistics oscNumPaths =
                    PathCollections[ConsoleConfigurationUtils.PathTypeName.Osc].StatisticsManager.CollectionStatistics;

                if (oscNumPaths != null)
                {
                    oscNumPaths.ControlName =
                        "OscNumPaths";
                }

                PathCollections[ConsoleConfigurationUtils.PathTypeName.Osc]
                    .StatisticsManager.LoadInScope(assignerScope);
            }
        }
    }
}
