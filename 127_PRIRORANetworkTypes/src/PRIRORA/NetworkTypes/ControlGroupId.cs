using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names one assigner control group: its name, regularity, regular and index. The group
    /// manager finds groups by it, and the group debugger sends it to its viewer.
    /// </summary>
    [DataContract]
    public class ControlGroupId : AssignerGroupId<ControlGroupId>
    {
        public ControlGroupId(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
            : base(name, regularity, regular, index)
        {
        }

        /// <summary>A group named only: regularity All (Global), regular 0, index 0, as 134 builds its quick
        /// control label groups.</summary>
        public ControlGroupId(string name)
            : this(name, AssignerRegularity.All)
        {
        }
    }
}
