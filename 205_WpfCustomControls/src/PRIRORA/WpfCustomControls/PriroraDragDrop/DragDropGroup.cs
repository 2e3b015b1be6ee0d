using System.Collections.Generic;
using System.Linq;
using System.Windows;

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

        /// <summary>
        /// A group whose elements leave it when they unload (true), or only when removed (false: 031's processing
        /// order view removes its elements itself when its lists are rebuilt).
        /// </summary>
        public DragDropGroup(bool resetGroupMembersFrameworkElementsOnUnloadEvent)
            : this()
        {
            keepGroupMembersOnUnload = !resetGroupMembersFrameworkElementsOnUnloadEvent;
        }

        private readonly bool keepGroupMembersOnUnload;
        private readonly List<FrameworkElement> groupMembers = new List<FrameworkElement>();

        /// <summary>Whether an element leaves the group when it unloads; true unless the group was made otherwise.</summary>
        public bool ResetGroupMembersFrameworkElementsOnUnloadEvent => !keepGroupMembersOnUnload;

        /// <summary>
        /// The elements in the group: those whose <see cref="PriroraDragDrop.DragDropGroupProperty"/> is this group, until
        /// they are removed (or unload, see <see cref="ResetGroupMembersFrameworkElementsOnUnloadEvent"/>).
        /// </summary>
        public IEnumerable<FrameworkElement> GroupMembers => groupMembers.ToList();

        internal void AddElement(FrameworkElement element)
        {
            if (groupMembers.Contains(element))
            {
                return;
            }

            groupMembers.Add(element);
            if (ResetGroupMembersFrameworkElementsOnUnloadEvent)
            {
                element.Unloaded += GroupMember_Unloaded;
            }
        }

        /// <summary>Takes the element out of the group; an element not in it is left as it is.</summary>
        public void RemoveElement(FrameworkElement element)
        {
            element.Unloaded -= GroupMember_Unloaded;
            groupMembers.Remove(element);
        }

        private void GroupMember_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveElement((FrameworkElement)sender);
        }

        public string Name { get; set; }

        public DragDropGroupMode Mode { get; set; }

        /// <summary>The groups whose items this group takes besides its own.</summary>
        public IEnumerable<DragDropGroup> MemberGroups => memberGroups;
    }
}
