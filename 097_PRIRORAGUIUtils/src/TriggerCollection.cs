using System;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// A collection of triggers. While the collection is attached to an object, the triggers it holds are attached to the same object.
    /// </summary>
    public class TriggerCollection : FreezableCollection<Trigger>, IAttachedObject
    {
        /// <summary>
        /// Keeps every held trigger attached to the same object as the collection while the
        /// collection is attached.
        /// </summary>
        public TriggerCollection()
        {
        }

        /// <summary>
        /// Called whenever the collection changes; attaches any unattached trigger.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            if (AssociatedObject != null)
            {
                // Only triggers without an owner are attached. Those already attached would throw
                // on a second Attach.
                foreach (Trigger t in this.Where(p => p.AssociatedObject == null))
                {
                    t.Attach(AssociatedObject);
                }
            }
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
        /// Attaches the collection and all its triggers to the specified DependencyObject object.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject object to which to attach.</param>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException("dependencyObject");
            }

            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("Can not attach new object without first detaching the old");
            }

            // Set before the loop so that OnChanged, if it fires during attaching, sees the owner.
            AssociatedObject = dependencyObject;

            // Attach all the triggers to the sender
            foreach (var t in this)
            {
                t.Attach(AssociatedObject);
            }
        }

        /// <summary>
        /// Detaches the collection and all its triggers from its AssociatedObject object.
        /// </summary>
        public void Detach()
        {
            // Cleared first, so that changes made while detaching do not re-attach triggers
            // through OnChanged.
            AssociatedObject = null;

            // Detach
            foreach (var t in this)
            {
                t.Detach();
            }
        }

        private DependencyObject associatedObject;
    }
}
