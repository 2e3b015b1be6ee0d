using System;
using System.Collections.Generic;
using System.Threading;

using PRIRORA.CmdInterp;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Layers;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// A wrapping layer that provides spilling behaviour.
    /// </summary>
    public class SpillingLayer : IAssignerLayer, IDisposable
    {
        /// <summary>
        /// Every query not answered by a spilled slot falls through to this layer, so spilling only
        /// overlays entries and never removes them.
        /// </summary>
        private readonly IAssignerLayer wrappedLayer;
        private readonly AutoEventAssignerControl spillHelperControl;
        private int currentSpilledIndex;
        private int spilledRegular;
        private AssignerRegularity spilledRegularity;
        private int firstChangedIndex;
        private int lastChangedIndex;
        private LayerChangeDelegate layerChanged;
        /// <summary>
        /// Keys are slot indexes within the wrapped layer; values are the member paths shown there
        /// while spilled. Guarded by its own lock in most readers.
        /// </summary>
        private readonly Dictionary<int, RegularAndRegularity> spilledSlaves = new Dictionary<int, RegularAndRegularity>(); // Index, RandR
        /// <summary>
        /// Constructor that wraps a layer with spilling behaviour.
        /// </summary>
        /// <param name="layer"></param>
        public SpillingLayer(IAssignerLayer layer)
        {
            PriroraAssert.Assert(layer != null, "Cannot wrap a null layer.");
            wrappedLayer = layer;
            // The helper control never drives anything; it is assigned to the "FormatSlaves"
            // function so that its display callback delivers the member path list.
            spillHelperControl = new AutoEventAssignerControl("SpillHelperCtl", AssignerRegularity.UpDown, 0, 0);
            spillHelperControl.DisplayChanged += OnSpillHelperDisplayChanged;
            // -1 means nothing is spilled; firstChangedIndex and lastChangedIndex use -1 the same
            // way for "no slots occupied".
            currentSpilledIndex = -1;
            firstChangedIndex = -1;
            lastChangedIndex = -1;
            wrappedLayer.OnLayerChanged += OnWrappedLayerChanged;
        }
        
        /// <summary>
        /// Registers the console commands once per process, before any instance can read
        /// MonoSpillEnabled.
        /// </summary>
        static SpillingLayer()
        {
            RegisterCommands();
        }
        
        /// <summary>
        /// The SpilledRegular property. Returns the current regular as per the 
        /// parent layer.
        /// </summary>
        /// <returns>The regular
        /// </returns>
        public int SpilledRegular
        {
            get
            {
                return spilledRegular;
            }
        }
        
        /// <summary>
        /// The SpilledRegularity property. Returns the current regularity as per the 
        /// parent layer.
        /// </summary>
        /// <returns>The regularity
        /// </returns>
        public AssignerRegularity SpilledRegularity
        {
            get
            {
                return spilledRegularity;
            }
        }
        
        /// <summary>
        /// Dispose resources associated with this class.
        /// </summary>
        public void Dispose()
        {
            AssignerLib.Assigner.TheAssigner.AssignByName(spillHelperControl, "No Function", AssignerRegularity.None, 0, 0, AssignerFunctionLocation.Display);
            spillHelperControl.DisplayChanged -= OnSpillHelperDisplayChanged;
            wrappedLayer.OnLayerChanged -= OnWrappedLayerChanged;
            (wrappedLayer as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Rebuilds the slave slots whenever the member list of the spilled master changes, then
        /// reports the union of the old and new occupied ranges so stale slots are redrawn too.
        /// </summary>
        private void OnSpillHelperDisplayChanged(object sender, ValueEventArgs e)
        {
            PathListValueEventArgs pathListValueEventArgs = e as PathListValueEventArgs;
            if (pathListValueEventArgs?.PathIds != null && pathListValueEventArgs.PathIds.Count > 0)
            {
                var changedFirst = -1;
                var changedLast = -1;

                // Only checked by assertion; the slot arithmetic below assumes currentSpilledIndex
                // is a valid slot.
                PriroraAssert.Assert(wrappedLayer.GetRegular(currentSpilledIndex, out _, out _), "Layer does not contain index.");

                var slotIndex = currentSpilledIndex;
                var firstIndex = slotIndex;
                var lastIndex = slotIndex;

                lock (spilledSlaves)
                {
                    spilledSlaves.Clear();

                    var pathCount = pathListValueEventArgs.PathIds.Count;
                    // A single member is only spilled when mono spill is enabled; otherwise the
                    // slots are just cleared and the old range is still reported as changed.
                    if ((pathCount > 1) || (MonoSpillEnabled))
                    {
                        for (var pathIndex = 0; pathIndex < pathCount; pathIndex++)
                        {
                            ++slotIndex;
                            // Slots wrap within a bank of 16 and never cross into the next bank.
                            // For example, master at 14 with three members fills 15, then wraps to
                            // 0 and 1; firstIndex becomes 0 and lastIndex stays 15.
                            if (slotIndex % 16 == 0)
                            {
                                slotIndex -= 16;
                                firstIndex = slotIndex;
                            }
                            else if (slotIndex > lastIndex)
                            {
                                lastIndex = slotIndex;
                            }

                            var rnr =
                                new RegularAndRegularity(pathListValueEventArgs.PathIds[pathIndex].Regularity,
                                    pathListValueEventArgs.PathIds[pathIndex].Regular);

                            // Indexer rather than Add, so a wrap that lands on an already used
                            // slot overwrites instead of throwing.
                            spilledSlaves[slotIndex] = rnr;
                        }
                    }

                    changedFirst = firstIndex;
                    // Widens the reported range to cover slots occupied by the previous spill but
                    // not by this one. Example: old range 3..9, new range 5..7 reports 3..9.
                    if ((firstChangedIndex >= 0) && (firstChangedIndex < firstIndex))
                    {
                        changedFirst = firstChangedIndex;
                    }

                    changedLast = lastIndex;
                    if (lastChangedIndex > lastIndex)
                    {
                        changedLast = lastChangedIndex;
                    }

                    firstChangedIndex = firstIndex;
                    lastChangedIndex = lastIndex;
                }

                // Raised outside the lock so handlers can call back into GetElementAt without
                // holding spilledSlaves.
                layerChanged?.Invoke(changedFirst, changedLast);
            }
        }

        private void Unspill()
        {
            var previousFirst = -1;
            var previousLast = -1;

            // Unassigning first stops further member-list callbacks from repopulating the slots
            // after they are cleared below.
            AssignerLib.Assigner.TheAssigner.AssignByName(spillHelperControl, "No Function", AssignerRegularity.None, 0, 0, AssignerFunctionLocation.Display);

            lock (spilledSlaves)
            {
                if (currentSpilledIndex >= 0)
                {
                    currentSpilledIndex = -1;
                    previousFirst = firstChangedIndex;
                    previousLast = lastChangedIndex;
                    firstChangedIndex = -1;
                    lastChangedIndex = -1;
                    spilledSlaves.Clear();
                }
            }

            if (previousFirst >= 0)
            {
                // Both fields are already -1 here, so listeners receive the saved range that was
                // just cleared.
                layerChanged?.Invoke(previousFirst, previousLast);
            }
        }

        /// <summary>
        /// Spill an element from the parent layer.
        /// </summary>
        /// <param name="spilledIndex">The index to spill</param>
        public void Spill(int spilledIndex)
        {
            // A negative index is the request to unspill.
            if (spilledIndex < 0)
            {
                Unspill();
                return;
            }

            if ((currentSpilledIndex == spilledIndex)) {return;}
            // Pressing a slot that already shows a spilled member is ignored, so a member cannot
            // itself be spilled.
            if (spilledSlaves.ContainsKey(spilledIndex)) {return;}
            if (!wrappedLayer.GetRegular(spilledIndex, out spilledRegular, out spilledRegularity)) {return;}
            // Recorded before the assignment because the member list callback may arrive during
            // AssignByName and reads currentSpilledIndex.
            currentSpilledIndex = spilledIndex;

            if (AssignerRegularityHelper.IsMasterRegularity(spilledRegularity))
            {
                AssignerLib.Assigner.TheAssigner.AssignByName(spillHelperControl, "FormatSlaves", spilledRegularity, spilledRegular, 0, AssignerFunctionLocation.ActiveFunction);
            }
            else
            {
                // A non-master element cannot spill, so any earlier spill is removed instead.
                Unspill();
            }
        }
        
        private void OnWrappedLayerChanged(int first, int last)
        {
            layerChanged?.Invoke(first, last);
        }

        /// <summary>
        /// Gets the regulars from the assigner at the given index..
        /// </summary>
        /// <param name="index">The array index.</param>
        /// <param name="regular">The assigner regular.</param>
        /// <param name="regularity">The assigner regularity.</param>
        /// <returns></returns>
        public bool GetRegular(int index, out int regular, out AssignerRegularity regularity)
        {
            return GetElementAt(index, out regular, out regularity, out LayerElementFlagEnum _);
        }

        /// <summary>
        /// Gets the regulars from the assigner at the given index..
        /// </summary>
        /// <param name="index">The array index.</param>
        /// <param name="regular">The assigner regular.</param>
        /// <param name="regularity">The assigner regularity.</param>
        /// <param name="elementFlag">The element flag.</param>
        /// <returns>True or false.</returns>
        public bool GetElementAt(int index, out int regular, out AssignerRegularity regularity, out LayerElementFlagEnum elementFlag)
        {
            // Spilled slots shadow the wrapped layer's element at the same index.
            lock (spilledSlaves)
            {
                if (spilledSlaves.TryGetValue(index, out RegularAndRegularity rnr))
                {
                    regular = rnr.Regular;
                    regularity = rnr.Regularity;
                    elementFlag = LayerElementFlagEnum.Spilled;
                    return true;
                }
            }

            return wrappedLayer.GetElementAt(index, out regular, out regularity, out elementFlag);
        }
        
        /// <summary>
        /// The lenth of the layer (number of regulars)
        /// Note that: as this is an array like layer, there may be 0 length, but the index may not even
        /// exist.
        /// </summary>
        /// <returns>the length of the array: zero or positive.</returns>
        public int GetNumberOfRegulars()
        {
            return wrappedLayer.GetNumberOfRegulars();
        }

        /// <summary>
        /// Gets the last regular.
        /// </summary>
        /// <param name="regular">The regular.</param>
        /// <param name="regularity">The regularity.</param>
        /// <returns>True or false.</returns>
        public bool GetLastRegular(out int regular, out AssignerRegularity regularity)
        {
            // Only the final slot is checked; a spilled slot at any other index does not affect
            // the result.
            var index = GetNumberOfRegulars()-1;

            lock (spilledSlaves)
            {
                if (spilledSlaves.TryGetValue(index, out RegularAndRegularity rnr))
                {
                    regular = rnr.Regular;
                    regularity = rnr.Regularity;
                    return true;
                }
            }

            return wrappedLayer.GetLastRegular(out regular, out regularity);
        }

        /// <summary>
        /// Indexes the of regular.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="regular">A regular.</param>
        /// <param name="regularity">A regularity.</param>
        /// <returns>The array index or -1 if not found.</returns>
        public int IndexOfRegular(int index, int regular, AssignerRegularity regularity)
        {
            // Starts from the wrapped layer's answer, then corrects it against the slots the spill
            // has overwritten.
            var output = wrappedLayer.IndexOfRegular(index, regular, regularity);
            
            lock (spilledSlaves)
            {
                foreach (var key in spilledSlaves.Keys)
                {
                    // The wrapped layer's match is rejected when that slot is now covered by a
                    // different spilled path.
                    if ((key == output) && ((spilledSlaves[key].Regular != regular) || (spilledSlaves[key].Regularity != regularity))) {output = -1;}

                    // Dictionary order is not index order, so the returned key is a matching slot
                    // at or after index, not necessarily the nearest.
                    if ((key >= index) && (spilledSlaves[key].Regular == regular) && (spilledSlaves[key].Regularity == regularity))
                    {
                        // Found regular before base layer does
                        return key;
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Question: Is the index spilled and is the element in the slot the parent element.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>true if spilled, false if not.</returns>
        public bool IndexIsSpilled(int index)
        {
            // True only for the master slot itself, not its members.
            return (index >= 0) && (index < wrappedLayer.GetNumberOfRegulars()) && (currentSpilledIndex == index);
        }

        /// <summary>
        /// Question: Is the index spilled and is the element in the slot a spilled slave
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>true if spilled slave, false if not.</returns>
        public bool IndexIsSpilledSlave(int index)
        {
            return (index >= 0) && (index < wrappedLayer.GetNumberOfRegulars()) && (spilledSlaves.TryGetValue(index, out RegularAndRegularity _));
        }

        public bool PathIsSpilledSlave(RegularAndRegularity rnr)
        {
            // Reads the dictionary without the lock, unlike GetElementAt.
            return spilledSlaves.ContainsValue(rnr);
        }

        /// <summary>
        /// The lenth of the layer (number of functions)
        /// Note that: as this is an array like layer, there may be 0 length, but the index may not even
        /// exist.
        /// Note: as the details are not known, we cannot provide the count, so we must always return a negative number.
        /// </summary>
        /// <returns>-1 always.</returns>
        public int GetNumberOfFunctionIndexes()
        {
            return -1;
        }

        /// <summary>
        /// Un-spill this layer, and retrieve the wrapped layer.
        /// </summary>
        /// <returns></returns>
        public IAssignerLayer Unwrap()
        {
            return wrappedLayer;
        }

        /// <summary>
        /// Occurs when layer changed.
        /// </summary>
        public event LayerChangeDelegate OnLayerChanged
        {
            add
            {
                // Lock-free subscription: retries Combine until no other thread replaced
                // layerChanged between the read and the swap.
                LayerChangeDelegate current = layerChanged, original;
                do
                {
                    original = current;
                    LayerChangeDelegate combined = (LayerChangeDelegate)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref layerChanged, combined, original);
                }
                while (current != original);
            }

            remove
            {
                LayerChangeDelegate current = layerChanged, original;
                do
                {
                    original = current;
                    LayerChangeDelegate removed = (LayerChangeDelegate)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref layerChanged, removed, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when layer reset start index.
        /// </summary>
        event ResetStartIndexDelegate IAssignerLayer.OnResetStartIndex
        {
            // Spilling never moves the start index, so these subscriptions are accepted and
            // dropped.
            add { }
            remove { }
        }

        /// <summary>
        /// Occurs when layer set start index.
        /// </summary>
        event SetStartIndexDelegate IAssignerLayer.OnSetStartIndex
        {
            add { }
            remove { }
        }
        
        private static void RegisterCommands()
        {
            var spillLevel = new CmdLevel("SPill", "Spill commands");

            spillLevel.AddCmd(new Cmd("MONoSpillEnable", "<true|false> Set mono spill enabled/disabled.", OnMonoSpillEnableCmd,
                new MandatoryArgument("enabled", "Enabled <true|false>")));

            Singleton<Interp>.Instance.AddCmd(spillLevel);
        }
        
        /// <summary>
        /// Static, so the console command changes mono spill for every spilling layer at once.
        /// </summary>
        private static bool monoSpillEnabled;

        private static bool MonoSpillEnabled
        {
            get => monoSpillEnabled;
            set => monoSpillEnabled = value;
        }

        private static void OnMonoSpillEnableCmd(UserArgumentValues args)
        {
            if (args.GetBoolValueForArgument("enabled", out bool enabled))
            {
                MonoSpillEnabled = enabled;
            }

            // Prints the resulting state even when the argument could not be parsed, leaving the
            // setting unchanged.
            Console.WriteLine($@"Mono spill {(MonoSpillEnabled ? "enabled" : "disabled")}");
        }
        
        /// <summary>
        /// Show this layer showing live content and spilling behaviour.
        /// </summary>
        /// <param name="preamble">The preamble textual content for this item.</param>
        public void Show(String preamble)
        {
            for (var loop = 0; loop < GetNumberOfRegulars(); loop++)
            {
                GetElementAt(loop, out var regular, out var regularity, out var flags);
                Console.WriteLine($@"{preamble}Index:{loop:D3} Regular:{regular} Regularity:{regularity} Flags:{flags} Spill:{(IndexIsSpilled(loop) ? "Spilled" : IndexIsSpilledSlave(loop) ? "SpilledSlave" : "No")}");
            }
        }
    }
}
