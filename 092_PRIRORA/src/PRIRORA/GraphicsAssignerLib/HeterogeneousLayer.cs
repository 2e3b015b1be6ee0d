using System;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib.Layers;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// This class stores a given list of regulars.
    /// </summary>
    public class HeterogeneousLayer : IAssignerLayer
    {
        #region Private Variables

        /// <summary>
        /// Slots per bank; bank N (1-based) starts at slot (N-1)*16, e.g. bank 3 starts at 32.
        /// </summary>
        private const int MaxRegularsInBank = 16;
        private const int SelectPathMoveMode = 0;
        private const int SelectPathInplaceMode = 1;
        private const int SelectPathForward2BankMode = 2;

        /// <summary>
        /// Empty entries are placeholders that keep later paths in their bank positions.
        /// </summary>
        List<RegularAndRegularity> m_regulars;

        LayerChangeDelegate m_onLayerChanged;

        #endregion

        #region Ctors
    
        public HeterogeneousLayer()
            : base()
        {
            Regulars = new List<RegularAndRegularity>();
        }

        public HeterogeneousLayer(List<RegularAndRegularity> regulars)
        {
            Regulars = regulars;
        }

        public HeterogeneousLayer(LayerMetadata metadata)
        {
            SetFromMetadata(metadata);
        }

        #endregion

        #region Public Functions
        
        #region Regular Adding/Getting

        internal List<RegularAndRegularity> Regulars 
        {
            get
            {
                return m_regulars;
            }

            private set
            {
                m_regulars = value;
            }
        }

        #region Metadata Constructing

        public void SetFromMetadata(LayerMetadata metadata)
        {
            // Builds a new list and swaps it in at the end, so readers never see a half-built
            // layout.
            List<RegularAndRegularity> regulars = new List<RegularAndRegularity>();

            // Ensure we have at least one bank otherwise there is nothing to do
            if (metadata.Banks.Count > 0)
            {
                //Sort banks
                metadata.Banks.Sort((pmetadata1, pmetadata2) => pmetadata1.BankRegular.CompareTo(pmetadata2.BankRegular));
                // Get next free bank to add regulars
                int nextBank = 1;

                foreach (BankMetadata pathBank in metadata.Banks)
                {
                    // Banks numbered zero or less or without a regulars list are skipped and take
                    // no slots.
                    if (pathBank.BankRegular <= 0 || pathBank.Regulars == null)
                        continue;

                    // Check if the bank we are trying to add is in the current bank or ahead of current bank (means we have a gap)
                    if (nextBank < pathBank.BankRegular)
                    {
                        // Figure out how many empty regulars we need to add to get to the start of this bank
                        int offset = (pathBank.BankRegular - nextBank) * MaxRegularsInBank;

                        for (int ctr = 0; ctr < offset; ctr++)
                        {
                            regulars.Add(RegularAndRegularity.Empty);
                        }
                    }

                    // Save the path's regulars out since they are already split into a banks
                    // Have to do this so that the bank comes out in the correct order with correct number of regulars

                    for (int counter = 0; counter < MaxRegularsInBank; counter++)
                    {
                        // Short banks are filled with Empty up to 16; entries past 16 are dropped.
                        if (counter < pathBank.Regulars.Count)
                        {
                            regulars.Add(pathBank.Regulars[counter]);
                        }
                        else
                        {
                            regulars.Add(RegularAndRegularity.Empty);
                        }
                    }

                    // Duplicate bank numbers are not merged; each is appended as a further 16
                    // slots.
                    nextBank = pathBank.BankRegular + 1;
                }
            }

            Regulars = regulars;
            // 0, -1 signals a change to the whole layer.
            FireChange(0, -1);
        }
        #endregion

        #region List Functions

        public void SetRegulars(List<RegularAndRegularity> regulars)
        {
            // Create a copy of the list.
            List<RegularAndRegularity> copy = new List<RegularAndRegularity>();

            if (regulars != null)
            {
                // Copies the list so later edits by the caller don't change this layer; null gives
                // an empty layer.
                copy.AddRange(regulars);
            }

            Regulars = copy;
            FireChange(0, -1);
        }

        /// <summary>
        /// Replaces a range of regulars within the layer with the given list
        /// This is for any continuous group of parameters, descrete groups require the list to be split and iterate
        /// over a conditional based on if a replaced regular exists in parameter list.
        /// </summary>
        /// <param name="index">The where the given regulars should be replaced, zero index based</param>
        /// <param name="regulars">The list of regulars to replace existing regulars with</param>
        public void SetRegulars(int index, List<RegularAndRegularity> regulars)
        {
            DisconnectPath(Regulars, index, regulars);
            // Throws on a null list; the reported end index ignores entries dropped past the
            // list's end.
            FireChange(index, index + regulars.Count);
        }

        /// <summary>
        /// Overwrites in place from index; entries that would fall beyond the current count are
        /// dropped, so the list never grows.
        /// </summary>
        internal static void DisconnectPath(List<RegularAndRegularity> targetRegulars, int index, List<RegularAndRegularity> actualPathRegularAndRegularityList)
        {
            for (int ctr = 0; ctr < actualPathRegularAndRegularityList.Count; ctr++)
            {
                // If the regular lists are different this implies the can be a gap and does not come from a continuous block of parameters
                // Ensure we only replace a regular if it would still be in the range of the existing list
                if (ctr + index < targetRegulars.Count)
                {
                    targetRegulars[ctr + index] = actualPathRegularAndRegularityList[ctr];
                }
            }
        }

        internal static void CheckImage(List<RegularAndRegularity> regulars, List<int> locations)
        {
            // Ensure we only replace a regular if it would still be in the range of the existing list
            foreach(int location in locations)
            {
                // Locations outside the list are ignored; the rest become Empty.
                if (location < regulars.Count)
                {
                    regulars[location] = RegularAndRegularity.Empty;
                }
            }
        }

        // convenience method that uses the internal regular reference.
        internal void CheckImage(List<int> locations)
        {
            CheckImage(Regulars,locations);
        }
        public void MoveRegulars(int destinationIndex, List<RegularAndRegularity> actualPathRegularAndRegularityList, List<int> draggedPathRegulars, int moveMode = SelectPathMoveMode)
        {
            // If we are moving a path regulars then we shall empty out the old regular location if they are not going in the same place.
            for (int counter = 0; counter < draggedPathRegulars.Count; counter++)
            {
                int currentLocation = draggedPathRegulars[counter];
                if (moveMode == SelectPathInplaceMode)
                {
                    // Dragged locations are 1-based, unlike destinationIndex; in-place mode swaps
                    // the destination's old entry back to the source.
                    Regulars[currentLocation - 1] = Regulars[destinationIndex + counter];
                }
                else
                {
                    Regulars[currentLocation - 1] = RegularAndRegularity.Empty;
                }
            }

            // Figure out if we need to adjust the list.
            if (moveMode == SelectPathForward2BankMode)
            {
                // Forward mode makes room at the destination first, by consuming Empty slots
                // elsewhere so the total count stays the same.
                CreateGap(destinationIndex, actualPathRegularAndRegularityList.Count);
            }

            // Always replace the regulars at the destination
            DisconnectPath(Regulars, destinationIndex, actualPathRegularAndRegularityList);

            // Whole layer reported, since both source and destination slots may have changed.
            FireChange(0, -1);
        }

        /// <summary>
        /// Removes one Empty slot per inserted gap, searching forward from index and then backward,
        /// then inserts length Empty slots at index; if no Empty exists the list grows.
        /// </summary>
        void CreateGap(int index, int length = 1)
        {
            // Work on a copy always
            List<RegularAndRegularity> regulars = new List<RegularAndRegularity>(Regulars);

            // Keep track of index pos - should always be 0 indexed.
            int currentPos = index;
            for (int counter = 0; counter < length; counter++)
            {
                // Search for a gap to insert.
                bool gapFound = false;
                for (int ctr = currentPos + counter; ctr < regulars.Count; ctr++)
                {
                    if (ctr >= 0 && ctr < regulars.Count && regulars[ctr].Equals(RegularAndRegularity.Empty))
                    {
                        gapFound = true;
                        regulars.RemoveAt(ctr);
                        // Stepping back keeps the next forward search starting one past the last
                        // gap found.
                        currentPos--;
                        break;
                    }
                }
                
                // If we never found a gap
                if (!gapFound)
                {
                    // Search before
                    for (int ctr = currentPos + counter - 1; ctr >= 0; ctr--)
                    {
                        if (ctr >= 0 && ctr < regulars.Count && regulars[ctr].Equals(RegularAndRegularity.Empty))
                        {
                            gapFound = true;
                            regulars.RemoveAt(ctr);
                            break;
                        }
                    }
                }
            }

            // Create gap
            for (int counter = 0; counter < length; counter++)
            {
                regulars.Insert(index + counter, RegularAndRegularity.Empty);

            }
            // Use the copy.
            Regulars = regulars;
        }

        /// <summary>
        /// This shortcut method handles working out the regulars, bank size should not change in version 3.
        /// </summary>
        /// <param name="bank"></param>
        public void SetBank(BankMetadata bank)
        {
            // Converts the bank number to a zero-based bank index before scaling by 16 slots.
            SetRegulars(AssignerRegularityHelper.ToIndex(AssignerRegularity.BankIndex, bank.BankRegular) * MaxRegularsInBank, bank.Regulars);
        }

        #endregion
        #endregion

        #endregion

        #region Protected Functions

        protected void FireChange(int index1, int index2)
        {
            if (m_onLayerChanged != null)
                m_onLayerChanged(index1, index2);
        }
        #endregion

        #region IAssignerLayer

        #region LayerSetup
        public void AddAll(AssignerRegularity regularity, int bankSize = MaxRegularsInBank)
        {
            Add(AssignerRegularityHelper.Min(regularity), AssignerRegularityHelper.Max(regularity), regularity);

            // A bank size of zero or less skips padding; padding keeps the next added group
            // starting on a bank boundary.
            if (bankSize > 0)
            {
                FillToNextBank(bankSize);
            }
        }

        public void Add(int minRegular, int maxRegular, AssignerRegularity regularity)
        {
            for (int regular = minRegular; regular <= maxRegular; regular++)
            {
                Regulars.Add(new RegularAndRegularity(regularity, regular));
            }
        }

        public void Add(RegularAndRegularity regular)
        {
            Regulars.Add(regular);
        }

        public void Add(IList<RegularAndRegularity> regulars)
        {
            Regulars.AddRange(regulars);
        }

        public void Add(List<int> regulars, AssignerRegularity regularity)
        {
            foreach(int regular in regulars)
            {
                Regulars.Add(new RegularAndRegularity(regularity, regular));
            }
        }

        private void AddEmpty(int amount)
        {
            for (int ctr = 0; ctr < amount; ctr++)
            {
                Regulars.Add(RegularAndRegularity.Empty);
            }
        }

        public void FillToNextBank(int bankSize = MaxRegularsInBank)
        {
            // e.g. 21 entries with 16-slot banks leaves 5, so 11 empties are added to reach 32.
            int amount = Regulars.Count % bankSize;
            if (amount > 0)
            {
                AddEmpty(bankSize - amount);
            }
        }

        #endregion

        #region Function Getters

        public bool GetRegular(int index, out int regular, out AssignerRegularity regularity)
        {
            LayerElementFlagEnum unused;
            return GetElementAt(index, out regular, out regularity, out unused);
        }

        public bool GetElementAt(int index, out int regular, out AssignerRegularity regularity, out LayerElementFlagEnum elementFlag)
        {
            // Reads one reference, so a concurrent swap of the list by SetRegulars can't mix two
            // lists in one lookup.
            List<RegularAndRegularity> localRegulars = Regulars;
            // This layer never sets element flags.
            elementFlag = LayerElementFlagEnum.None;

            if (index >= 0 && index < localRegulars.Count)
            {
                regular = localRegulars[index].Regular;
                regularity = localRegulars[index].Regularity;
                return true;
            }

            regular = 0;
            regularity = AssignerRegularity.None;
            return false;
        }

        public int GetNumberOfRegulars()
        {
            return Regulars.Count;
        }

        public bool GetLastRegular(out int regular, out AssignerRegularity regularity)
        {
            List<RegularAndRegularity> localRegulars = Regulars;
            int count = localRegulars.Count;
            if (count > 0)
            {
                regular = localRegulars[count-1].Regular;
                regularity = localRegulars[count-1].Regularity;
                return true;
            }

            regular = 0;
            regularity = AssignerRegularity.None;
            return false;
        }

        public int IndexOfRegular(int index, int regular, AssignerRegularity regularity)
        {
            List<RegularAndRegularity> localRegulars = Regulars;

            // Searches from index onward; -1 when absent.
            for (int ctr = index; ctr < localRegulars.Count; ctr++)
            {
                if (localRegulars[ctr].Regular == regular && localRegulars[ctr].Regularity == regularity)
                    return ctr;
            }

            return -1;
        }

        public int GetNumberOfFunctionIndexes()
        {
            // This layer has no fixed function-index count, so -1 is returned.
            return -1;
        }

        #endregion

        #region Event Firing

        public event LayerChangeDelegate OnLayerChanged
        {
            add
            {
                // Lock-free subscribe: retries the combine until no other thread has changed the
                // handler in between.
                LayerChangeDelegate current = m_onLayerChanged;
                LayerChangeDelegate sanityCheck;
                do
                {
                    sanityCheck = current;
                    LayerChangeDelegate newValue = (LayerChangeDelegate)Delegate.Combine(sanityCheck, value);
                    current = System.Threading.Interlocked.CompareExchange(ref m_onLayerChanged, newValue, sanityCheck);

                } while (current != sanityCheck);
            }

            remove
            {
                // Lock-free unsubscribe, retried the same way as add.
                LayerChangeDelegate current = m_onLayerChanged;
                LayerChangeDelegate sanityCheck;
                do
                {
                    sanityCheck = current;
                    LayerChangeDelegate removeValue = (LayerChangeDelegate)Delegate.Remove(sanityCheck, value);
                    current = System.Threading.Interlocked.CompareExchange(ref m_onLayerChanged, removeValue, sanityCheck);

                } while (current != sanityCheck);
            }
        }

        /// <summary>
        /// Start-index events are accepted but never stored or raised by this layer.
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
        #endregion

        #endregion
    }
}
