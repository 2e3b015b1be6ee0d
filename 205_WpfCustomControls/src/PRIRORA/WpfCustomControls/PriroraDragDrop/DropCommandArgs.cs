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

        public object SourceDropCommandParameter { get; }

        public object TargetDropCommandParameter { get; }
    }
}
