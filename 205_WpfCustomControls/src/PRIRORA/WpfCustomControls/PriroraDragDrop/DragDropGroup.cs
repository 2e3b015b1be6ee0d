using System.Collections.Generic;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    /// <summary>How items dropped from a drag drop group are taken.</summary>
    public enum DragDropGroupMode
    {
        /// <summary>The item leaves its source.</summary>
        Move,
        /// <summary>The item stays at its source and a copy is dropped (the layer manager's paths, 151).</summary>
        Copy,
    }

    /// <summary>
    /// A named set of drag sources and drop targets that items may be dragged between (the layer manager's paths, banks,
    /// layers and bin, 151). A group made from other groups takes the items of each of them (the bin takes paths, banks
    /// and layers).
    /// </summary>
    public class DragDropGroup
    {
        private readonly List<DragDropGroup> memberGroups;

        public DragDropGroup(params DragDropGroup[] memberGroups)
        {
            this.memberGroups = new List<DragDropGroup>(memberGroups);
        }

        public string Name { get; set; }

        public DragDropGroupMode Mode { get; set; }

        /// <summary>The groups whose items this group takes besides its own.</summary>
        public IEnumerable<DragDropGroup> MemberGroups => memberGroups;
    }
}
