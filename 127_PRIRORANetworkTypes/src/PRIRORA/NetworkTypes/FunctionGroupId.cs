using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names one assigner function group: its name, regularity, regular and index. The group
    /// manager finds groups by it, and the group debugger sends it to its viewer.
    /// </summary>
    [DataContract]
    public class FunctionGroupId : AssignerGroupId<FunctionGroupId>
    {
        public FunctionGroupId(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
            : base(name, regularity, regular, index)
        {
        }

        /// <summary>A group named only: regularity All (Global), regular 0, index 0, as 134 builds its quick
        /// control label groups.</summary>
        public FunctionGroupId(string name)
            : this(name, AssignerRegularity.All)
        {
        }

        /// <summary>A copy of another group's id (026's bay parameter groups give a bus page group a copy).</summary>
        public FunctionGroupId(FunctionGroupId other)
            : this(other.Name, other.Regularity, other.Regular, other.Index)
        {
        }
    }
}
