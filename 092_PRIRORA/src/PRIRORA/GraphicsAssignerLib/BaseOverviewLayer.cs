/*
 * Builds a flat, ordered list of paths for an overview layer, made from one sorted and optionally
 * padded sublist per regularity returned by GetRegularities. Index lookups walk the sublists in
 * order and treat them as one concatenated sequence. Map changes from PathNumMapViewer mark
 * sublists as dirty. A single background task waits for changes to settle, rebuilds only the dirty
 * sublists, and raises OnLayerChanged. A lock on pathsUpdatedBits protects the dirty set, and
 * _pathsRegularityUpdatingMonitor ensures that at most one rebuild task runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Options;
using PRIRORA.GraphicsAssignerLib.Layers;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public abstract class BaseOverviewLayer : IAssignerLayer
    {
        /// <summary>
        /// The order of this array fixes the order of the sublists and so every flat index. It is
        /// called many times, so it should return the same contents each time.
        /// </summary>
        protected abstract AssignerRegularity[] GetRegularities();

        protected BaseOverviewLayer(bool padded = true)
        {
            this.padded = padded;
            this.regularities = new List<RegularAndRegularity>[this.GetRegularities().Length];
            this.pathsUpdatedBits = new List<int>(this.GetRegularities().Count());
            for (int i = 0; i < this.GetRegularities().Length; i++)
            {
                this.regularities[i] = this.GetVisibleRegulars(this.GetRegularities()[i]);
                if (this.regularities[i].Count == 0)
                {
                    // pathCount starts as the number of regularities that have no visible paths
                    // yet. IsPopulated is true only once UpdateRegularities has counted it down to
                    // zero.
                    this.pathCount++;
                }
            }

            PathNumMapViewer.TheViewer.MapChanged += this.OnMapChanged;
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("BaseOverviewLayer");
        private readonly object _pathsRegularityUpdatingMonitor = new object();
        /// <summary>
        /// Set on every relevant map change and polled in UpdateRegularities to restart the settle
        /// delay while changes keep arriving.
        /// </summary>
        private readonly AutoResetEvent updated = new AutoResetEvent(false);
        private const int UpdateSettleDelayMs = 1000;
        private List<RegularAndRegularity>[] regularities;
        private readonly bool padded;
        private List<int> pathsUpdatedBits;
        private bool pathsRegularityUpdating;
        private int pathCount;

        public List<RegularAndRegularity> GetPathsOfRegularity(AssignerRegularity regularity)
        {
            int index = this.GetIndexOf(regularity);
            if (index >= 0 && index < this.regularities.Length)
            {
                // Returns a new list of newly built entries, so callers cannot change the stored
                // sublist through it. An unknown regularity gives an empty list.
                return this.regularities[index].Select(r => new RegularAndRegularity(r.Regularity, r.Regular)).ToList();
            }

            return new List<RegularAndRegularity>();
        }

        public bool IsPopulated
        {
            get
            {
                return this.pathCount == 0;
            }
        }

        private int GetIndexOf(AssignerRegularity regularity)
        {
            for (int i = 0; i < this.GetRegularities().Length; i++)
            {
                if (GetRegularities()[i] == regularity)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Lists visible regulars sorted by display number and, when padding is on, fills with
        /// Empty entries up to the next multiple of 16. For example, 21 paths give 21 % 16 = 5, so
        /// 11 Empty entries are added for 32, while 32 paths are left as they are. GpioPlugin is
        /// never padded.
        /// </summary>
        public List<RegularAndRegularity> GetVisibleRegulars(AssignerRegularity regularity)
        {
            List<RegularAndRegularity> list = new List<RegularAndRegularity>();
            foreach (var regular in PathNumMapViewer.TheViewer.GetVisibleRegulars(regularity))
            {
                list.Add(new RegularAndRegularity(regularity, regular));
            }

            list.Sort(CompareByDisplayNumber);
            if (!this.padded || regularity == AssignerRegularity.GpioPlugin)
            {
                return list;
            }

            int num = list.Count % 16;
            if (regularity == AssignerRegularity.StageboxLocal && Options.Options.HasTalkbackPaths)
            {
                // With talkback paths, StageboxLocal is padded together with the GpioPlugin
                // sublist. For example, 10 stagebox paths plus 3 GPIO paths give 13, so 3 Empty
                // entries are added and the two together fill 16.
                if (GetRegularities().Contains(AssignerRegularity.GpioPlugin))
                {
                    num = (list.Count + this.regularities[this.GetIndexOf(AssignerRegularity.GpioPlugin)].Count) % 16;
                }
            }

            if (num <= 0)
            {
                return list;
            }

            for (int i = 0; i < 16 - num; i++)
            {
                list.Add(RegularAndRegularity.Empty);
            }

            return list;
        }

        private static int CompareByDisplayNumber(RegularAndRegularity first, RegularAndRegularity second)
        {
            int num = PathNumMapViewer.TheViewer.GetDisplayNumber(first.Regularity, first.Regular);
            int num2 = PathNumMapViewer.TheViewer.GetDisplayNumber(second.Regularity, second.Regular);
            if (num < num2)
            {
                return -1;
            }

            if (num > num2)
            {
                return 1;
            }

            return 0;
        }

        private void OnMapChanged(object sender, AssignerRegularityEventArgs e)
        {
            // Regularities that this layer does not list give -1 and are ignored.
            int index = this.GetIndexOf(e.Regularity);
            if (index >= 0)
            {
                lock (this.pathsUpdatedBits)
                {
                    if (!this.pathsUpdatedBits.Contains(index))
                    {
                        this.pathsUpdatedBits.Add(index);
                    }
                }

                lock (this._pathsRegularityUpdatingMonitor)
                {
                    // Set under the monitor, so this signal and the check of
                    // pathsRegularityUpdating cannot interleave with OnUpdateRegularitiesFinished
                    // deciding whether to stop.
                    updated.Set();
                    if (!this.pathsRegularityUpdating)
                    {
                        this.pathsRegularityUpdating = true;
                        Task.Factory.StartNew(this.UpdateRegularities, TaskCreationOptions.LongRunning).ContinueWith(OnUpdateRegularitiesFinished);
                    }
                }
            }
        }

        private void UpdateRegularities()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("UpdateRegularityTask");
                // Debounce: WaitOne(0) consumes the signal, so the loop sleeps again for each
                // change that arrived during the last second. Because the signal set before the
                // task started is consumed after the first sleep, a rebuild waits at least two
                // seconds.
                do
                {
                    Thread.Sleep(UpdateSettleDelayMs);
                }
                while (updated.WaitOne(0));

                int[] updatedBits;
                lock (this.pathsUpdatedBits)
                {
                    // The dirty set is copied and cleared under its lock, so changes marked from
                    // now on are kept for the next run.
                    updatedBits = this.pathsUpdatedBits.ToArray();
                    this.pathsUpdatedBits.Clear();
                }

                bool makeAvailable = false;
                bool makeUnavailable = false;
                foreach (int updatedBit in updatedBits)
                {
                    AssignerRegularity regularity = GetRegularities()[updatedBit];
                    this.regularities[updatedBit] = this.GetVisibleRegulars(regularity);
                    // Each rebuilt sublist counts down pathCount. When it reaches zero the layer
                    // reports index 0. Rebuilds that happen once it is already zero report the
                    // earliest start offset among the rebuilt sublists instead.
                    if (this.pathCount > 0)
                    {
                        this.pathCount--;
                        if (this.pathCount == 0)
                        {
                            makeAvailable = true;
                        }
                    }
                    else
                    {
                        makeUnavailable = true;
                    }
                }

                LayerChangeDelegate temp = this.OnLayerChanged;
                if (makeAvailable)
                {
                    if (temp != null)
                    {
                        temp(0, -1);
                    }
                }
                else if (makeUnavailable)
                {
                    if (temp != null)
                    {
                        int index = int.MaxValue;
                        foreach (int updatedBit in updatedBits)
                        {
                            // The start offset of a sublist is the sum of the counts of the
                            // sublists before it. For example, with counts 16 and 32, rebuilding
                            // sublist 1 gives index 16.
                            int p = 0;
                            for (int i = 0; i < updatedBit; i++)
                            {
                                List<RegularAndRegularity> cur = this.regularities[i];
                                p += cur.Count;
                            }

                            index = Math.Min(index, p);
                        }

                        temp(index, -1);
                    }
                }
            }
            catch (Exception e)
            {
                BaseOverviewLayer.trace.TraceEvent(TraceEventType.Error, 0, "UpdateRegularityTask: {0}", new object[] { e });
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void OnUpdateRegularitiesFinished(Task task)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("UpdateRegularityFinishedTask");
                lock (this._pathsRegularityUpdatingMonitor)
                {
                    // A change signalled after the debounce loop ended starts another task here.
                    // Otherwise the flag is cleared, and the next OnMapChanged starts a fresh
                    // task.
                    if (updated.WaitOne(0))
                    {
                        Task.Factory.StartNew(this.UpdateRegularities, TaskCreationOptions.LongRunning).ContinueWith(OnUpdateRegularitiesFinished);
                    }
                    else
                    {
                        this.pathsRegularityUpdating = false;
                    }
                }
            }
            catch (Exception e)
            {
                BaseOverviewLayer.trace.TraceEvent(TraceEventType.Error, 0, "UpdateRegularityFinishedTask: {0}", new object[] { e });
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public bool GetRegular(int index, out int regular, out AssignerRegularity regularity)
        {
            LayerElementFlagEnum dummy;
            return this.GetElementAt(index, out regular, out regularity, out dummy);
        }

        /// <summary>
        /// Maps a flat index to a sublist entry by walking the cumulative counts. For example, with
        /// counts 16 and 32, index 20 falls in the second sublist at position 4. Padding entries
        /// count as elements. Negative indexes, or indexes past the end, give false with zeroed
        /// outputs.
        /// </summary>
        public virtual bool GetElementAt(int index, out int regular, out AssignerRegularity regularity, out LayerElementFlagEnum elementFlag)
        {
            regular = 0;
            regularity = 0;
            elementFlag = LayerElementFlagEnum.None;
            if (index < 0)
            {
                return false;
            }

            int start = 0;
            for (int i = 0; i < this.GetRegularities().Length; i++)
            {
                var regularitiesTypes = this.regularities[i];
                int end = start + regularitiesTypes.Count;
                if (index < end)
                {
                    regular = regularitiesTypes[index - start].Regular;
                    regularity = regularitiesTypes[index - start].Regularity;
                    return true;
                }

                start = end;
            }

            return false;
        }

        public int GetNumberOfRegulars()
        {
            int num = 0;
            for (int i = 0; i < this.GetRegularities().Length; i++)
            {
                var regularitiesTypes = this.regularities[i];
                num += regularitiesTypes.Count;
            }

            return num;
        }

        public bool GetLastRegular(out int regular, out AssignerRegularity regularity)
        {
            regular = 0;
            regularity = 0;

            for (int i = GetRegularities().Length - 1; i >= 0; i--)
            {
                // Sublists are scanned from the last backwards, so an empty trailing sublist is
                // skipped in favour of the last entry of an earlier one.
                var ep = this.regularities[i].LastOrDefault();
                if (ep != null)
                {
                    regular = ep.Regular;
                    regularity = ep.Regularity;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first flat position at or after index whose entry matches both regular and
        /// regularity, or -1. Sublists that end at or before index are skipped without being
        /// scanned.
        /// </summary>
        public int IndexOfRegular(int index, int regular, AssignerRegularity regularity)
        {
            int start = 0;
            for (int i = 0; i < this.GetRegularities().Length; i++)
            {
                var regularitiesTypes = this.regularities[i];
                int end = start + regularitiesTypes.Count;
                if (index < end)
                {
                    for (int j = 0; j < regularitiesTypes.Count; j++)
                    {
                        if (regular == regularitiesTypes[j].Regular && regularity == regularitiesTypes[j].Regularity && start + j >= index)
                        {
                            return start + j;
                        }
                    }
                }

                start = end;
            }

            return -1;
        }

        public int GetNumberOfFunctionIndexes()
        {
            // Always -1 for overview layers.
            return -1;
        }

        public event LayerChangeDelegate OnLayerChanged;

        /// <summary>
        /// Both explicit interface events discard subscriptions, so handlers added through
        /// IAssignerLayer are never called.
        /// </summary>
        event ResetStartIndexDelegate IAssignerLayer.OnResetStartIndex
        {
            add
            {
            }

            remove
            {
            }
        }

        event SetStartIndexDelegate IAssignerLayer.OnSetStartIndex
        {
            add
            {
            }

            remove
            {
            }
        }
    }
}
