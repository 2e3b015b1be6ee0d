/*
 * Wraps another assigner layer and lets path locks for this bay, held by the PathLockManager
 * singleton, override its elements. Each lookup asks the lock manager first and falls back to the
 * wrapped layer. Change notifications from the wrapped layer are re-raised through this layer's
 * own OnLayerChanged, and UpdateLayer moves that subscription when the wrapped layer or bay
 * changes.
 */
using System.Diagnostics;
using PRIRORA.GraphicsAssignerLib.Layers;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Layer that checks against logic to block selecting source. While Hodge Podge, preference to screen centric use.
    /// </summary>
    public class PathLockLayer : IAssignerLayer
    {
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathLockLayer", SourceLevels.Warning);

        private IAssignerLayer _layerData;

        /// <summary>
        /// The bay serves as a way to ignore updates from GL
        /// </summary>
        public int BayRegular { get; private set; }

        public PathLockLayer(IAssignerLayer layer, int bayRegular)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Creating PathLockLayer for bay {0}", bayRegular);
            BayRegular = bayRegular;

            _layerData = layer;
            _layerData.OnLayerChanged += DisconnectNetwork;
        }

        public void UpdateLayer(IAssignerLayer layerData, int bayRegular)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Updating PathLockLayer for bay {0}", bayRegular);

            // The handler is unhooked before the swap, so the old layer's changes stop being
            // forwarded and passing the same layer again does not attach the handler twice.
            _layerData.OnLayerChanged -= DisconnectNetwork;

            _layerData = layerData;
            BayRegular = bayRegular;
            _layerData.OnLayerChanged += DisconnectNetwork;
        }

        public event LayerChangeDelegate OnLayerChanged;

        private void DisconnectNetwork(int regular, int index)
        {
            LayerChangeDelegate onLayerChanged = OnLayerChanged;
            onLayerChanged?.Invoke(regular, index);
        }

        /// <summary>
        /// Empty accessors discard subscriptions, so these interface events never fire for this
        /// layer.
        /// </summary>
        event ResetStartIndexDelegate IAssignerLayer.OnResetStartIndex { add { } remove { } }

        event SetStartIndexDelegate IAssignerLayer.OnSetStartIndex { add { } remove { } }

        public void LayerChanged()
        {
            // Raised as regular 0 and index -1, passed straight to subscribers.
            DisconnectNetwork(0, -1);
        }

        public bool GetRegular(int index, out int regular, out AssignerRegularity regularity)
        {
            // Uses the same lookup as GetElementAt, so locks apply here too; the element flag is
            // dropped.
            return GetElementAt(index, out regular, out regularity, out _);
        }

        public bool GetElementAt(int index, out int regular, out AssignerRegularity regularity, out LayerElementFlagEnum elementFlag)
        {
            // A locked path at this index wins and is flagged Locked; otherwise the wrapped layer
            // answers, flag included.
            if (Singleton<PathLockManager>.Instance.GetLockedPath(index, BayRegular, out regularity, out regular))
            {
                elementFlag = LayerElementFlagEnum.Locked;
                return true;
            }

            return _layerData.GetElementAt(index, out regular, out regularity, out elementFlag);
        }

        public int GetNumberOfRegulars()
        {
            return _layerData.GetNumberOfRegulars();
        }

        public bool GetLastRegular(out int regular, out AssignerRegularity regularity)
        {
            // The last index comes from the wrapped layer's count. With zero regulars it is -1,
            // and that value is still passed to the lock manager before falling back.
            var index = GetNumberOfRegulars() - 1;

            if (Singleton<PathLockManager>.Instance.GetLockedPath(index, BayRegular, out regularity, out regular))
            {
                return true;
            }

            return _layerData.GetLastRegular(out regular, out regularity);
        }

        public int IndexOfRegular(int index, int regular, AssignerRegularity regularity)
        {
            // Check for locked paths first
            for (var i = 0; i < 16; i++)
            {
                // Scans 16 offsets, trying lock slot i before position index + i at each step; -1
                // means nothing matched in that window. For example, with index 10 and the match
                // at 12, the scan returns 12 at i = 2, unless lock slot 0, 1 or 2 matched first.
                if (Singleton<PathLockManager>.Instance.GetLockedPath(i, BayRegular, out var currentRegularity, out var currentRegular)
                    && (currentRegular == regular)
                    && (currentRegularity == regularity))
                {
                    // Lock slots are looked up by i alone, so the hit is reported as slot i.
                    return i;
                }

                // GetRegular applies locks at index + i as well, so a locked entry there can also
                // match.
                if (GetRegular(index + i, out currentRegular, out currentRegularity)
                    && (currentRegular == regular)
                    && (currentRegularity == regularity))
                {
                    return index + i;
                }
            }

            return -1;
        }

        public int GetNumberOfFunctionIndexes()
        {
            // Not used for hodge podge layers
            return -1;
        }
    }
}
