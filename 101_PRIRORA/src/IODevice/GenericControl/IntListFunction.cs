/*
 * Display-only function that shows an integer list as a data block. Values arrive through
 * SetValues, and input is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace IODevice.GenericControl
{
    class IntListFunction : AssignerFunction
    {
        /// <summary>
        /// Every instance shares this one empty list as its initial value.
        /// </summary>
        static readonly IntListValueEventArgs emptyValue = new IntListValueEventArgs(new List<int>());

        public IntListFunction(AssignerRegularity regularity) : base(CreateFunctionId(regularity), DisplayAs.DataBlock, emptyValue) {}

        /// <summary>
        /// The name is the regularity's text, and the kind is always IntegerList.
        /// </summary>
        static FunctionId CreateFunctionId(AssignerRegularity regularity) => new FunctionId(regularity.ToString(), AssignerRegularity.IntegerList);

        /// <summary>
        /// ToList snapshots the sequence, so later changes to the caller's collection do not alter
        /// the value sent.
        /// </summary>
        public void SetValues(IEnumerable<int> values) => SendToDisplays(new IntListValueEventArgs(values.ToList()));

        protected override void Input(ValueEventArgs e) {}
    }
}
