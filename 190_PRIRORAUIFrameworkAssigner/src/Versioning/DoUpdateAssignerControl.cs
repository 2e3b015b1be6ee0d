/*
 * An output-only assigner control that passes progress-popup values displayed on it to a progress
 * handler and records the input validity reported by prepare events. Validity changes raise
 * InputValidityChanged, whose subscriber list is updated with compare-and-swap loops rather than
 * locks. The event fires on whichever thread called Prepare.
 */
using System;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    ///     Provides update-in-progress, percentage-progress, name, and version metadata controls for the update process.
    /// </summary>
    public sealed class DoUpdateAssignerControl : AssignerControl
    {
        /// <summary>
        /// Receives every ProgressPopupValueEventArgs given to Display; a handler derived from
        /// ProgressHandlerBase throws NotSupportedException on the first one.
        /// </summary>
        private readonly IHandlesProgress progressHandler;
        private EventHandler inputValidityChanged;
        /// <summary>
        /// Starts as Valid, so a first Prepare that also reports Valid raises no event.
        /// </summary>
        private InputValidity inputValidity = InputValidity.Valid;

        public DoUpdateAssignerControl(string controlName, int index, IHandlesProgress progressHandler)
            : base(controlName, AssignerRegularity.OutputOnly, 0, index)
        {
            this.progressHandler = progressHandler;
        }

        public InputValidity InputValidity
        {
            get
            {
                return inputValidity;
            }

            private set
            {
                if (inputValidity == value)
                {
                    return;
                }

                inputValidity = value;
                OnInputValidityChanged();
            }
        }

        public override void Display(ValueEventArgs e)
        {
            // The type test also rejects null, so null or any other ValueEventArgs is ignored.
            if (e is ProgressPopupValueEventArgs args)
            {
                progressHandler.HandleProgress(args);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // A null prepare leaves validity unchanged rather than resetting it.
            if (e == null)
            {
                return;
            }

            InputValidity = e.InputValid;
        }

        public event EventHandler InputValidityChanged
        {
            add
            {
                // Reads the current list, builds a combined one, and stores it only if the field
                // still holds what was read; otherwise CompareExchange returns the newer list and
                // the loop retries, so concurrent adds and removes are not lost.
                EventHandler e,
                             n = inputValidityChanged;

                do
                {
                    e = n;
                    EventHandler o = (EventHandler)Delegate.Combine(e,
                                                                    value);

                    n = Interlocked.CompareExchange(ref inputValidityChanged,
                                                    o,
                                                    e);
                } while (n != e);
            }

            remove
            {
                // Same retry loop; removing a handler that is not subscribed leaves the list as it
                // was.
                EventHandler e,
                             n = inputValidityChanged;

                do
                {
                    e = n;
                    EventHandler o = (EventHandler)Delegate.Remove(e,
                                                                   value);

                    n = Interlocked.CompareExchange(ref inputValidityChanged,
                                                    o,
                                                    e);
                } while (n != e);
            }
        }

        private void OnInputValidityChanged()
        {
            // Copying to a local keeps a concurrent removal of the last subscriber from turning
            // the call into a null dereference.
            EventHandler handler = inputValidityChanged;

            if (handler == null)
            {
                return;
            }

            handler(this,
                    EventArgs.Empty);
        }
    }
}
