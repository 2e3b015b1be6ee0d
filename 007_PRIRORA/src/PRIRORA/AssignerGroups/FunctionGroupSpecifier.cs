using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Represents a FunctionGroup's structural information, without a name.
    /// </summary>
    public class FunctionGroupSpecifier : IConvertsToFunctionGroupId
    {
        private readonly AssignerRegularity regularity;
        private readonly int regular;
        private readonly int index;

        public FunctionGroupSpecifier(AssignerRegularity regularity, int regular, int index)
        {
            this.regularity = regularity;
            this.regular = regular;
            this.index = index;
        }

        /// <summary>
        /// The specifier of a bank's groups, as the overview's groups (132) name it: the bank is the regular (none: 0).
        /// </summary>
        public FunctionGroupSpecifier(AssignerRegularity regularity, int? bank, int index)
            : this(regularity, bank ?? 0, index)
        {
        }

        /// <summary>
        /// The specifier of a regularity's groups, with the regular and index under the names the main screen's
        /// groups (026) give them: the seat and the sub-seat. Any left out is 0.
        /// </summary>
        public FunctionGroupSpecifier(AssignerRegularity assigner, int? seatId = null, int? subSeat = null)
            : this(assigner, seatId ?? 0, subSeat ?? 0)
        {
        }

        public AssignerRegularity Regularity { get { return regularity; } }
        public int Regular { get { return regular; } }
        public int Index { get { return index; } }

        public FunctionGroupId ToFunctionGroupId(string functionGroupName)
        {
            return new FunctionGroupId(functionGroupName, Regularity, Regular, Index);
        }

        /// <summary>
        /// Keeps the regularity and regular but replaces the index, so related groups can be given
        /// ids by position.
        /// </summary>
        public FunctionGroupId ToFunctionGroupId(string functionGroupName, int groupIndex)
        {
            return new FunctionGroupId(functionGroupName, Regularity, Regular, groupIndex);
        }

        public bool Equals(FunctionGroupSpecifier other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // An instance of a derived type never equals a base instance, even when all three
            // values match.
            if (other.GetType() != GetType())
            {
                return false;
            }
            return Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionGroupSpecifier);
        }

        public override int GetHashCode()
        {
            // The hash XORs the three values. For example, a regularity of 1 with regular 2 and
            // index 3 gives 1^2^3 = 0, so different triples may share a hash.
            return System.Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Regular ^ Index;
        }
    }
}
