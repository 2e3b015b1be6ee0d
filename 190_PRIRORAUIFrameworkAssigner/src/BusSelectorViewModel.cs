/*
 * Wraps a bus selector as a view model with three child controls: a select LED switch, an in/out
 * LED switch and a name label, all registered as children in the constructor. One command presses
 * the select switch and, while the selector is unlocked, the in/out switch as well. The lock state
 * starts unlocked and is read or changed only through the explicit IUnlockable members, so callers
 * must go through that interface.
 */
using System;
using System.Windows.Input;
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework.Assigner
{
    public class BusSelectorViewModel : ViewModel, IUnlockable
    {
        /// <summary>
        /// Starts true; while false, SelectAndToggle presses Select but leaves InOut alone.
        /// </summary>
        private bool isUnlocked;
        private readonly LedSwitchAssignerControlViewModel m_SelectLed;
        private readonly LedSwitchAssignerControlViewModel m_SelectInOut;
        private readonly LabelDisplayViewModel m_NameDisplay;

        public BusSelectorViewModel()
        {
            isUnlocked = true;
            AddChildren(new ViewModel[] {
                m_SelectLed = new LedSwitchAssignerControlViewModel(),
                m_SelectInOut = new LedSwitchAssignerControlViewModel(),
                m_NameDisplay = new LabelDisplayViewModel()});

            // The cast picks the SelectAndToggle(object) overload, since the parameterless one
            // cannot match Action<object>.
            SelectAndToggleCommand = new SimpleCommand { ExecuteDelegate = (Action<object>)SelectAndToggle };
        }

        public LedSwitchAssignerControlViewModel Select
        {
            get { return m_SelectLed; }
        }

        public LedSwitchAssignerControlViewModel InOut
        {
            get { return m_SelectInOut; }
        }

        public LabelDisplayViewModel Name
        {
            get { return m_NameDisplay; }
        }

        public ICommand SelectAndToggleCommand { get; private set; }

        /// <summary>
        /// Select is always pressed first; when locked, only the select LED receives a press.
        /// </summary>
        private void SelectAndToggle()
        {
            Select.SendPress();
            if (isUnlocked)
            {
                InOut.SendPress();
            }
        }

        #region IUnlockable Members

        bool IUnlockable.IsUnlocked
        {
            get { return isUnlocked; }
        }

        void IUnlockable.SetUnlockState(bool isUnlocked)
        {
            this.isUnlocked = isUnlocked;
        }

        #endregion
        /// <summary>
        /// Adapter for the command delegate; the command parameter is ignored.
        /// </summary>
        private void SelectAndToggle(object obj)
        {
            SelectAndToggle();
        }
    }
}
