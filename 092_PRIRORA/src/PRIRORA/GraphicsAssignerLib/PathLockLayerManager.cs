using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Provides the interface for lock layers
    /// </summary>
    public class PathLockLayerManager : Singleton<PathLockLayerManager>
    {
        /// <summary>
        /// We store track of the lock layers by their layer id
        /// </summary>
        private readonly Dictionary<string, PathLockLayer> createdPathLockLayers = new Dictionary<string, PathLockLayer>();

        /// <summary>
        /// Creates or updates the pathlock layer for the given layer id
        /// </summary>
        /// <param name="layerId">The layer id as a string name</param>
        /// <param name="bayRegular">The regular of the bay of the layer</param>
        public void AddOrUpdatePathLockLayerForBay(string layerId, int bayRegular)
        {
            // If there's no PathLock then no point doing this work.
            if (!Options.Options.HasPathLayerLock)
            {
                return;
            }

            var layer = LayerManager.Instance.GetLayer(layerId);
            
            // A later event for a known layer id updates the existing lock layer in place rather
            // than replacing it, so callers holding the earlier instance keep seeing the current
            // state.
            if (createdPathLockLayers.TryGetValue(layerId, out var existingLayer))
            {
                existingLayer.UpdateLayer(layer, bayRegular);
                s_trace.TraceEvent(TraceEventType.Information, 0, "Updated a pathlock layer {0} {1}", layerId, bayRegular);
                return;
            }

            // Lock layers are only ever added here and never removed, so every user layer seen
            // once stays tracked for the life of the manager.
            var pathLockLayer = new PathLockLayer(layer, bayRegular);
            createdPathLockLayers[layerId] = pathLockLayer;
            s_trace.TraceEvent(TraceEventType.Information, 0, "Creating a pathlock layer {0} {1}", layerId, bayRegular);
        }

        /// <summary>
        /// Gets the pathlocked layer by string name
        /// </summary>
        /// <param name="layerId">The string name of the layer to retrieve</param>
        /// <returns>the instance of the pathlocked layer</returns>
        public IAssignerLayer GetPathLockedLayer(string layerId)
        {
            if (Options.Options.HasPathLayerLock)
            {
                // This is reached only when path lock is enabled; with it disabled, or when no
                // lock layer exists yet, the plain layer from the layer manager is returned.
                if (createdPathLockLayers.TryGetValue(layerId, out var layer))
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Found locked layer for {0}", layerId);
                    return layer;
                }
                s_trace.TraceEvent(TraceEventType.Information, 0, "Unable to find locked layer for {0}", layerId);
            }

            // Unable to find, return layer unmolested
            return LayerManager.Instance.GetLayer(layerId);
        }
        
        /// <summary>
        /// The trace source used for debugging
        /// </summary>
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathLockLayerManager", SourceLevels.Warning);

        public PathLockLayerManager()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "PathLockLayerManager created");

            // The subscription is made once in the singleton constructor, so turning path lock on
            // later at run time would not start lock events reaching the layers.
            if (Options.Options.HasPathLayerLock)
            {
                PathLockManager.Instance.OnPathLockEvent += OnPathLockChanged;
            }
        }

        private void OnPathLockChanged(int stripRegular, bool isLocked)
        {
            var bayRegular = PathLockManager.GetBayRegularFromStripRegular(stripRegular);

            s_trace.TraceEvent(TraceEventType.Information, 0, @"Lock event. Strip {0} was locked {1} on bay {2}", stripRegular, isLocked, bayRegular);

            // One strip lock affects every lock layer on the same bay, because a bay spans 16
            // strips; for example strip 20 maps to bay 2, so all bay 2 layers refresh.
            foreach (var layer in createdPathLockLayers.Values.Where(x => x.BayRegular == bayRegular))
            {
                layer.LayerChanged();
            }
        }
    }
}
