using System;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    /// <summary>
    /// What a drop does: an action run for a drop that its filter accepts. A view makes one over its own handlers
    /// (new DropCommand(execute, canExecute)) and hands it to the drop target.
    /// </summary>
    public class DropCommand
    {
        private readonly Action<object, DropCommandArgs> execute;
        private readonly Func<object, DropCommandArgs, bool> canExecute;

        public DropCommand(Action<object, DropCommandArgs> execute, Func<object, DropCommandArgs, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Whether the drop described by e may be made (the filter given to the constructor).
        /// </summary>
        public bool CanExecute(object sender, DropCommandArgs e)
        {
            return canExecute(sender, e);
        }

        /// <summary>
        /// Makes the drop described by e (the action given to the constructor); the drop target asks
        /// <see cref="CanExecute"/> first.
        /// </summary>
        public void Execute(object sender, DropCommandArgs e)
        {
            execute(sender, e);
        }
    }
}
