using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIConfig;

namespace PRIRORA.AudioServer.EventManagement
{
    /// <summary>
    /// The path end of the event manager's path control events: each configured path (of the numbered path
    /// regularities with path event control) gets the three "PathEvent" switches that the strips' function panels
    /// (026) show. A switch passes its presses to the control "PathEventFunctionControl" of the same path and index,
    /// which the event manager's path control source (069) assigns to its event's trigger. Paths that the path
    /// numbering later shows get theirs when it does.
    /// </summary>
    public sealed class EventManagerHelperAssignerFunctions
    {
        /// <summary>The path event controls of a path, 1 to 3 (026's strip function panel pages).</summary>
        private static readonly int[] PathEventIndices = { 1, 2, 3 };

        private readonly object m_lock = new object();
        private readonly HashSet<FunctionId> m_made = new HashSet<FunctionId>();
        private readonly List<StraightThroughFunction> m_functions = new List<StraightThroughFunction>();

        public EventManagerHelperAssignerFunctions()
        {
            PathNumMapViewer viewer = PathNumMapViewer.TheViewer;
            viewer.MapChanged += (sender, e) => MakePathEventFunctions(viewer, e.Regularity);
            foreach (var mapping in PathDisplayNumMapConstants.MappedRegularities)
                MakePathEventFunctions(viewer, mapping.Regularity);
        }

        private void MakePathEventFunctions(PathNumMapViewer viewer, AssignerRegularity regularity)
        {
            if (!regularity.HasPathEventControl())
                return;
            lock (m_lock)
            {
                foreach (int regular in viewer.GetVisibleRegulars(regularity).ToList())
                {
                    foreach (int index in PathEventIndices)
                    {
                        var functionId = new FunctionId("PathEvent", regularity, regular, index);
                        if (m_made.Add(functionId))
                            m_functions.Add(new StraightThroughFunction(functionId, new ControlId("PathEventFunctionControl", regularity, regular, index)));
                    }
                }
            }
        }
    }
}
