using System;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// A base class that represents an automaton to perform an action in response to the conditions it monitors.
    /// </summary>
    public class Trigger : DependencyObject, IAttachedObject
    {
        /// <summary>
        /// Base trigger. It is attached to one DependencyObject at a time, and subclasses hook the
        /// element in OnAttached and unhook it in OnDetaching.
        /// </summary>
        public Trigger()
        {
        }

        /// <summary>
        /// Gets the DependencyObject to which the automaton is attached.
        /// </summary>
        public DependencyObject AssociatedObject
        {
            get
            {
                return associatedObject;
            }
            private set
            {
                associatedObject = value;
            }
        }

        /// <summary>
        /// Attaches the automaton to the specified DependencyObject object.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject object to which to attach.</param>
        public void Attach(DependencyObject dependencyObject)
        {
            // A second attach is rejected until Detach is called, so the hooks of the first object
            // are never left behind.
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("Can not attach new object without first detaching the old");
            }

            AssociatedObject = dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// Detaches the automaton from its AssociatedObject.
        /// </summary>
        public void Detach()
        {
            // OnDetaching runs while AssociatedObject is still set, so subclasses can still reach
            // the element to unhook it.
            OnDetaching();
            AssociatedObject = null;
        }

        /// <summary>
        /// This method is called when the associated object is attached. Default implementation does nothing.
        /// </summary>
        protected virtual void OnAttached() { }

        /// <summary>
        /// This method is called when the associated object is detached. Default implementation does nothing.
        /// </summary>
        protected virtual void OnDetaching() { }

        private DependencyObject associatedObject;
    }
}
