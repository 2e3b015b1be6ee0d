using System.Windows;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Represents a trigger context.
    /// </summary>
    public class TriggerContext : UIElement
    {
        /// <summary>
        /// Coordinates a pop-up Target with the element that opened it. The Target is visible only
        /// while an InvokerElement is set, and a disabled or hidden state ends the display.
        /// </summary>
        public TriggerContext()
        {
            // The setter attaches the new collection to this context.
            Triggers = new TriggerCollection();
        }

        /// <summary>
        /// Gets or sets the element specified as a popup.
        /// </summary>
        public FrameworkElement Target
        {
            get { return target; }
            internal set
            {
                // Reassigning the same element is skipped, so the visibility handler is not
                // subscribed twice.
                if (target == value)
                {
                    return;
                }

                // cache the current Target
                FrameworkElement oldTarget = target;
                if (oldTarget != null)
                {
                    // Unsubscribed so that the old pop-up no longer ends this context's display.
                    oldTarget.IsVisibleChanged -= Target_IsVisibleChanged;
                }

                // assign the new Target
                target = value;

                if (target != null)
                {
                    // New targets start collapsed. They only appear when a subclass reacts to an
                    // invoker being set.
                    target.IsVisibleChanged += Target_IsVisibleChanged;

                    // once we've used the popup, ensure it is hidden
                    target.Visibility = Visibility.Collapsed;
                }

                HandleTargetChanged(oldTarget);
            }
        }

        /// <summary>
        /// Override when popup variables need to be updated.
        /// </summary>
        protected virtual void HandleTargetChanged(FrameworkElement oldTarget)
        {
        }

        /// <summary>
        /// Gets or sets the reference to the coordinator's TriggerCollection.
        /// </summary>
        public TriggerCollection Triggers
        {
            get
            {
                return triggers;
            }

            set
            {
                // The old collection is detached before the new one is attached, because a trigger
                // may belong to only one object.
                if (triggers != null)
                {
                    triggers.Detach();
                }

                triggers = value;

                if (triggers != null)
                {
                    triggers.Attach(this);
                }
            }
        }

        /// <summary>
        /// Gets the element which the popup is displayed in conjunction with.
        /// </summary>
        protected FrameworkElement InvokerElement
        {
            get
            {
                return invokerElement;
            }

            private set
            {
                if (invokerElement == value)
                {
                    return;
                }

                // cache the current InvokerElement
                FrameworkElement oldInvokerElement = invokerElement;
                // When the invoker is released, a checkable invoker is unchecked so that its
                // toggle state matches the hidden pop-up.
                if (invokerElement != null)
                {
                    // toggling button...
                    var checkable = invokerElement as ICheckable;
                    if (checkable != null)
                    {
                        checkable.Checked = false;
                    }

                    invokerElement.IsEnabledChanged -= InvokerElement_IsEnabledChanged;
                }

                // assign the new Invoker
                invokerElement = value;

                if (invokerElement != null)
                {
                    invokerElement.IsEnabledChanged += InvokerElement_IsEnabledChanged;
                }

                // Called after the fields and handlers are updated, with the previous invoker, or
                // null.
                HandleInvokerElementChanged(oldInvokerElement);
            }
        }

        /// <summary>
        /// Override when variables need to be updated.
        /// </summary>
        protected virtual void HandleInvokerElementChanged(FrameworkElement oldInvokerElement)
        {
        }

        /// <summary>
        /// Toggles the display state of a popup.
        /// </summary>
        /// <param name="invoker">The element the popup is displayed in conjunction with.</param>
        public void ToggleDisplayState(FrameworkElement invoker)
        {
            bool displayPopup;

            // if the invoker implements ICheckable...
            var checkable = invoker as ICheckable;
            // For a checkable invoker, its new checked state decides the result. Clicking it again
            // hides the pop-up.
            if (checkable != null)
            {
                // toggle its state
                checkable.Checked = !checkable.Checked;
                displayPopup = checkable.Checked;
            }
            else
            {
                // ...or, the popup must not be visible
                FrameworkElement target = Target;
                // With no Target, a plain invoker never opens anything.
                displayPopup = target != null && !target.IsVisible;
            }

            if (displayPopup)
            {
                // cache the invoker
                InvokerElement = invoker;
            }
            else
            {
                // hide the popup
                EndDisplay();
            }
        }

        /// <summary>
        /// Hides a popup.
        /// </summary>
        public void EndDisplay()
        {
            // hide the popup via the InvokerElement
            InvokerElement = null;
        }

        /// <summary>
        /// Ends the display when there is no invoker or the invoker is disabled.
        /// </summary>
        protected void ValidateDisplayState()
        {
            // if the Invoker is Disabled then we don't want to display a popup
            FrameworkElement invoker = InvokerElement;
            if (invoker == null || !invoker.IsEnabled)
            {
                EndDisplay();
            }
        }

        private void InvokerElement_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            ValidateDisplayState();
        }

        private void Target_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // when the Target is no longer visible, end the display and release the invoker
            FrameworkElement target = Target;
            // Only a change to hidden ends the display. A change to shown is ignored.
            if (target != null && !target.IsVisible)
            {
                EndDisplay();
            }
        }

        private FrameworkElement target;
        private FrameworkElement invokerElement;
        private TriggerCollection triggers;
    }
}
