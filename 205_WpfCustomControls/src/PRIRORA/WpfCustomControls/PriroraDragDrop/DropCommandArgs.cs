using System;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    /// <summary>
    /// What a drop joins: the drop command parameter of the element dragged (source) and that of the element it
    /// was dropped on (target).
    /// </summary>
    public class DropCommandArgs : EventArgs
    {
        public DropCommandArgs(object sourceDropCommandParameter, object targetDropCommandParameter)
        {
            SourceDropCommandParameter = sourceDropCommandParameter;
            TargetDropCommandParameter = targetDropCommandParameter;
        }

        /// <summary>
        /// A drop that also names the element dragged and the element it was dropped on.
        /// </summary>
        public DropCommandArgs(object sourceDropCommandParameter, object targetDropCommandParameter, object dragSource, object dropTarget)
            : this(sourceDropCommandParameter, targetDropCommandParameter)
        {
            DragSource = dragSource;
            DropTarget = dropTarget;
        }

        /// <summary>The element dragged; null when the drop does not name it.</summary>
        public object DragSource { get; }

        /// <summary>The element dropped on; null when the drop does not name it.</summary>
        public object DropTarget { get; }

        public object SourceDropCommandParameter { get; }

        public object TargetDropCommandParameter { get; }
    }
}
