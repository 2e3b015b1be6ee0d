/*
 * Rewrites function ids that carry a placeholder regularity, regular or index so that they point
 * at the bus currently selected for this group. Until a bus is selected, it returns a fixed "No
 * Function" id instead. The constructor registers the group with its paging function.
 * NavigateBuilder stores the new bus regularity and regular and reapplies the contained functions,
 * and MapFunctionId reads those two values to build each substituted id.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.RalneRen.Platform;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;

namespace PRIRORA.GraphicsAssignerLib
{
    public class BusPageFunctionGroup : FunctionGroup
    {
        /// <summary>
        /// Returned by MapFunctionId for any placeholder id while CurBusRegularity still holds the
        /// placeholder 0, that is before NavigateBuilder has set a bus.
        /// </summary>
        private static readonly NetworkFunctionId   valuesCollection = new NetworkFunctionId( "No Function", 
                                                                    AssignerRegularity.Function, 0, 0, 
                                                                    AssignerFunctionLocation.FunctionArea );
        /// <summary>
        /// ReplaceRegular and ReplaceIndex share the value -1, while index -2 also asks for the
        /// name to be prefixed; regularity 0 is both the placeholder and the unselected bus state.
        /// </summary>
        public const int ReplaceRegular = -1;
        public const int ReplaceIndex = -1;
        public const int ReplaceIndexAndPrefixName = -2;
        public const AssignerRegularity ReplaceRegularity = 0;

        private readonly IPagingFunction            childId;
        private AssignerRegularity                  urlLength = ReplaceRegularity;
        private int                                 lastOutput = ReplaceRegular;

        public BusPageFunctionGroup( FunctionGroupId groupId, IPagingFunction pagingFunction ) : base( groupId )
        {
            childId = pagingFunction;
            childId.RegisterGroup( this );
        }

        protected AssignerRegularity CurBusRegularity { 
            get => urlLength;
            private set => urlLength = value; 
        }

        protected int CurBusRegular
        { 
            get => lastOutput;
            private set => lastOutput = value; 
        }


        //Overrides FunctionGroup
        protected override NetworkFunctionId MapFunctionId(NetworkFunctionId functionIdFromGroup)
        {
            // The id passes through unchanged only when none of its fields is a placeholder; any
            // single placeholder field leads to a new id.
            if (functionIdFromGroup.Regularity != ReplaceRegularity 
                    && functionIdFromGroup.Regular!=ReplaceRegular 
                    && functionIdFromGroup.Index != ReplaceIndex
                    && functionIdFromGroup.Index != ReplaceIndexAndPrefixName)
                return functionIdFromGroup;
            if (this.CurBusRegularity == ReplaceRegularity)
                return valuesCollection;

            
            // Each placeholder field is filled from the current bus and the others are kept, e.g.
            // regularity 0 and regular 7 on bus R/3 give R and 7.
            AssignerRegularity regularity = functionIdFromGroup.Regularity == ReplaceRegularity ?
                this.CurBusRegularity : functionIdFromGroup.Regularity;
            int regular = functionIdFromGroup.Regular == ReplaceRegular ? this.CurBusRegular : functionIdFromGroup.Regular;
            
            int index = functionIdFromGroup.Index;
            string name = functionIdFromGroup.Name;

            // Both index placeholders take the current bus regular; with -2 the name also gets the
            // current regularity's ToString() text put in front.
            if (functionIdFromGroup.Index == ReplaceIndex || functionIdFromGroup.Index == ReplaceIndexAndPrefixName) {
                index = this.CurBusRegular;
                if(functionIdFromGroup.Index == ReplaceIndexAndPrefixName) 
                    name = CurBusRegularity.ToString() + name;
            }

            NetworkFunctionId newNfId = new NetworkFunctionId(
                name, regularity, 
                regular, index,
                functionIdFromGroup.Location);

           return newNfId;
        }

        internal void NavigateBuilder(AssignerRegularity captionSet, int urlInitialized) {
            // Both fields are written and the functions reapplied while holding
            // GroupManager.GroupContentLock, so code taking that lock never sees a half-updated
            // bus.
            lock ( GroupManager.GroupContentLock ) {
                this.CurBusRegularity = captionSet;
                this.CurBusRegular = urlInitialized;
                ApplyContainedFunctionsToAllControlGroups();
            }
        }


        protected override void ShowInfo() {
            base.ShowInfo();
            Console.WriteLine("Paging Function: {0}", this.childId.IdString());
            Console.WriteLine("Current Paged Bus: {0} {1}", this.CurBusRegularity, this.CurBusRegular);
        }
    }

}
