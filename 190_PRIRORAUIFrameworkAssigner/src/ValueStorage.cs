/*
 * Ties one locally stored value of type T to an event-driven control. Outgoing values go through
 * the control and are then reported to a feedback object, and display changes on the control are
 * reported to it as server replies when it asks for them. Nothing here copies received values into
 * StoredValue; only callers set it.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    ///     Handles sending to server, receiving from server and local storing of values.
    /// </summary>
    /// <typeparam name="T">Type of value.</typeparam>
    public class ValueStorage<T>
    {
        /// <summary>
        /// Must be non-null, since both sending and display-change handling call it without a
        /// check.
        /// </summary>
        private readonly IValueStorageSendStatusFeedback feedback;
        private string internalName;
        private T storedValue;
        private string uniqueName;
        private EventAssignerControl assignerControl;

        public ValueStorage(EventAssignerControl control, string internalName, IValueStorageSendStatusFeedback feedback)
        {
            this.feedback = feedback;
            StoredValue = default(T); // Initialize stored value to default (falsey)
            AssignerControl = control;
            InternalName = internalName;
            // AssignerControl must be set before this line because ControlName reads it; the
            // result is fixed here, so a control named Gain with internal name Level gives
            // Gain_Level even if ControlName later returns something else.
            UniqueName = ControlName + "_" + InternalName; //Combines controls name + internal name

            AssignerControl.DisplayChanged += OnDisplayChanged;
        }

        public string InternalName
        {
            get
            {
                return internalName;
            }
            private set
            {
                internalName = value;
            }
        }

        public T StoredValue
        {
            get
            {
                return storedValue;
            }

            set
            {
                storedValue = value;
            }
        }

        public string ControlName
        {
            get
            {
                return AssignerControl.Name;
            }
        }

        public string UniqueName
        {
            get
            {
                return uniqueName;
            }

            private set
            {
                uniqueName = value;
            }
        }

        /// <summary>
        /// Sends through the control before notifying feedback, and leaves StoredValue untouched.
        /// </summary>
        public void SendValueToAssigner(ValueEventArgs e)
        {
            AssignerControl.Send(e);

            feedback.NotifySendToServer(this);
        }

        /// <summary>
        /// The event data is ignored; feedback is given only this storage instance.
        /// </summary>
        private void OnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (feedback.NeedToNotifyReply())
            {
                feedback.NotifyReplyFromServer(this);
            }
        }

        private EventAssignerControl AssignerControl
        {
            get
            {
                return assignerControl;
            }

            set
            {
                assignerControl = value;
            }
        }
    }
}
