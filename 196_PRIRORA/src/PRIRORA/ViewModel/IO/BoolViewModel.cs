/*
 * A boolean property view model with an InvertState command: running the command with any
 * parameter sets Value to the opposite of its current value.
 */
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.IO
{
    public class BoolViewModel : PropertyViewModel<bool>
    {
        private ICommand m_invertState;

        public BoolViewModel()
        {
            InvertState = new SimpleCommand
                {
                    ExecuteDelegate = x => Value = !Value
                };
        }

        public ICommand InvertState
        {
            get { return m_invertState; }
            private set { m_invertState = value; }
        }
    }
}
