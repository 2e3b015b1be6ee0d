/*
 * Groups a rack's number label and name display under one container. Load binds both to assigner
 * controls in a scope named after the rack number. FXRackInfo maps a slot regular to its rack,
 * where slots are interleaved across racks. It also lists the slots belonging to that rack.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using DisplayUtils;

    using UIFramework.Assigner;

    public class FxRackHeaderViewModel : ContainerViewModel
    {
        private LabelDisplayViewModel rackNumber;

        private ValueDisplayStringViewModel rackNameVM;

        public FxRackHeaderViewModel()
        {
            this.AddChildren(this.RackNumber = new LabelDisplayViewModel(), this.RackName =new ValueDisplayStringViewModel());
        }
        
        public LabelDisplayViewModel RackNumber
        {
            get => this.rackNumber;

            private set => this.rackNumber = value;
        }

        public ValueDisplayStringViewModel RackName
        {
            get => this.rackNameVM;

            private set => this.rackNameVM = value;
        }

        public void Load(AssignerRegularity rackRegularity, int rackNumber)
        {
            // The scope uses regular 1 and a prefix such as "FXRack2." for rack 2. Both children
            // are registered under their property names. The scope is disposed once building
            // finishes.
            using (var scope = new AssignerScope
                                   {
                                       Regularity = rackRegularity, Regular = 1,
                                       NamePrefix = "FXRack" + rackNumber.ToString() + "."
                                   })
            {
                scope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                        {
                            { this.RackName, nameof(this.RackName) },
                            { this.RackNumber, nameof(this.RackNumber) }
                        });
            }
        }
    }

    public struct FXRackInfo
    {
        public FXRackInfo(int slotRegular, int maxRackIndex)
            : this()
        {
            this.SlotRegular = slotRegular;
            
            // Rack 1 = slots 1, Rack x = slot x
            this.RackIndex = ((slotRegular - 1) % maxRackIndex) + 1;
            this.MaxRackIndex = maxRackIndex;

            // Integer division drops any remainder. For example, a maximum of 16 with 4 racks
            // gives 4 slots per rack.
            this.SlotsPerRack = AssignerRegularity.FxMaster.Max() / this.MaxRackIndex;
        }

        public int RackIndex { get; set; }

        public int MaxRackIndex { get; set; }

        public int SlotRegular { get; set; }

        public int SlotsPerRack { get; set; }

        public List<int> GetSlotListForRack()
        {
            List<int> slotList = new List<int>();

            // Only a default-constructed struct reaches here with zero, because the constructor
            // would already have thrown.
            if (this.MaxRackIndex == 0)
            {
                System.Console.WriteLine(@"GetSlotListForRack: MaxRackIndex is zero!");
                return slotList;
            }

            // Rack 1 = slots 1, Rack x = slot x
            int slotListItem = this.RackIndex;
            // Slots step by MaxRackIndex from the rack's own index. For example, RackIndex 2,
            // MaxRackIndex 4 and SlotsPerRack 4 give 2, 6, 10, 14.
            for (int i = 0; i < this.SlotsPerRack; i++)
            {
                slotList.Add(slotListItem);
                slotListItem += this.MaxRackIndex;
            }

            return slotList;
        }

        public List<int> GetSlotListForAllRacks()
        {
            List<int> slotList = new List<int>();

            // Enumerable.Range takes a start and a count, so the list runs from Min() to
            // Min()+Max()-1. With Min 1 and Max 16 this yields 1 through 16.
            slotList.AddRange(Enumerable.Range(AssignerRegularity.FxMaster.Min(), AssignerRegularity.FxMaster.Max()));

            return slotList;
        }
    }
}
