/*
 * Supplies one shared command whose CanExecute always returns false, for places that need an
 * ICommand but must stay disabled.
 */
using System.Windows.Input;
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework
{
    public static class CommandHelper
    {
        public static readonly ICommand DoNothingCommand = new SimpleCommand
        {
            CanExecuteDelegate = _ => false,
            ExecuteDelegate = _ => { }
        };
    }
}
