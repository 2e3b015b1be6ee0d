/*
 * Select-switch manager that groups switches into banks, one per bay regular. AddBank builds a
 * group, wraps each function id in a SelectSwitch, sorts the switches and asks the manager to
 * assign the group. Each group follows its bank assigner's layer and bank events by moving its
 * left layer index and reassigning. GetRegulars maps up to 16 switches onto consecutive positions
 * of the current layer, starting at that index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GraphicsAssigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.SelectSwitchManager
{
    public abstract class BankSelectSwitchManager : SelectSwitchManager
    {
        protected BankSelectSwitchManager(bool shouldFollowSelect = true)
            : base(shouldFollowSelect)
        {
        }

        public void AddBank(int bayRegular, IEnumerable<FunctionId> selectFunctionIds, BankGroupAssigner bankGroupAssigner)
        {
            BankSwitchGroup trackergroup = new BankSwitchGroup(bayRegular, bankGroupAssigner, this);
            SwitchGroups.Add(trackergroup);

            foreach (FunctionId functionId in selectFunctionIds)
            {
                trackergroup.Switches.Add(new SelectSwitch(functionId, bayRegular, trackergroup));
            }

            // Sorting uses SelectSwitch.CompareTo, and every switch here shares this group's Id,
            // so the order is by board offset.
            trackergroup.Switches.Sort();

            // DoAssign already ran in the group's constructor with no switches; this call covers
            // the switches added since.
            trackergroup.Manager.DoAssign(trackergroup);
        }

        private class BankSwitchGroup : ISelectSwitchGroup
        {
            private readonly int bayRegular;
            private readonly BankGroupAssigner bankAssigner;
            private int leftLayerIndex;

            public BankSwitchGroup(int bayRegular, BankGroupAssigner bankAssigner, SelectSwitchManager manager)
            {
                Manager = manager;
                Switches = new List<SelectSwitch>();

                this.bayRegular = bayRegular;
                this.bankAssigner = bankAssigner;
                // Seeded from the assigner so the first GetRegulars before any event uses the
                // current layer.
                leftLayerIndex = this.bankAssigner.LayerIndex;

                this.bankAssigner.OnLayerChanged += HandleLayerChanged;
                this.bankAssigner.OnBankChanged += HandleBankChanged;

                manager.DoAssign(this);
            }

            public SelectSwitchManager Manager { get; private set; }

            public List<SelectSwitch> Switches { get; private set; }

            public int Id => bayRegular;

            private void HandleLayerChanged(int previousRegular, int layer)
            {
                int layerIndex = bankAssigner.LayerIndex;

                // Spans the 16 positions after the current layer index, so an index of 32 gives a
                // last index of 48.
                int lastIndex = layerIndex + 16;

                // Only a previous regular at or below lastIndex, together with a negative layer or
                // one at or beyond the layer index, resets leftLayerIndex and reassigns; other
                // layer changes are ignored.
                if (previousRegular <= lastIndex)
                {
                    // the select bank has changed
                    if (layer < 0 || layer >= layerIndex)
                    {
                        // layer was reset to the same bank (maybe several layers below current)
                        // or regular layer is set to same bank as currently in
                        leftLayerIndex = layerIndex;

                        // select button update does not update if left button area is reset
                        Manager.DoAssign(this);
                    }
                }
            }

            private void HandleBankChanged(int regular)
            {
                // A bank change sets the left index directly to the given regular.
                leftLayerIndex = regular;
                Manager.DoAssign(this);
            }

            public List<RegularAndRegularity> GetRegulars()
            {
                // the layer that is farthest to the left
                IAssignerLayer layer = bankAssigner.Layer;

                if (layer != null)
                {
                    // Negative indices are clamped to 0, and at most 16 switches are mapped. With
                    // 20 switches and an index of 8, positions 8 to 23 are queried.
                    int regular = Math.Max(leftLayerIndex, 0);
                    int numButtons = Math.Min(Switches.Count(), 16);

                    IList<RegularAndRegularity> result = new List<RegularAndRegularity>();
                    for (int b = 0; b < numButtons; b++)
                    {
                        int layerRegular;
                        AssignerRegularity regularity;

                        layer.GetRegular(regular + b, out layerRegular, out regularity);

                        result.Add(new RegularAndRegularity(regularity, layerRegular));
                    }

                    return result.ToList();
                }

                // Without a layer, no regulars are returned.
                return new List<RegularAndRegularity>();
            }
        }

    }
}
