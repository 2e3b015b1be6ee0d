/*
 * A base class for macro parameters that act on a set of ownership contexts. A subclass supplies
 * ShouldConsider, which picks the contexts that need action, and ModifyOwnership, which acts on
 * one context. Registering a context subscribes to updates of its local ownership state. Each
 * update recomputes whether the conditions are met: there is at least one context and none needs
 * action. Each change of that result switches the parameter's read-only state. While the
 * conditions are met, Fire does nothing. Otherwise it acts on every context that needs action. The
 * context set and the flag are only touched under macroLock.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.DraneNo.IODevice.Ownership.Control
{
    public abstract class OwnershipMacroDeviceParameter : MacroDeviceParameter
    {
        /// <summary>
        /// Guards ownershipContexts and conditionsMet across registration, update events, Fire and
        /// Dispose.
        /// </summary>
        private readonly object macroLock = new object();

        /// <summary>
        /// Holds each registered context once, even if it is registered twice.
        /// </summary>
        private readonly HashSet<IOwnershipContext> ownershipContexts = new HashSet<IOwnershipContext>();

        /// <summary>
        /// Starts false, so the first recompute that finds the conditions met makes the parameter
        /// read-only.
        /// </summary>
        private bool conditionsMet;

        protected OwnershipMacroDeviceParameter(ParameterContext context) : base(context)
        {
        }

        public void RegisterOwnershipContexts(params IOwnershipContext[] ownershipContexts)
        {
            lock (macroLock)
            {
                this.ownershipContexts.AddRange(ownershipContexts);
                foreach (IOwnershipContext ownershipContext in ownershipContexts)
                {
                    ownershipContext.LocalOwnershipStateParameter.ValueUpdated += OnLocalOwnershipStateUpdated;
                }
            }
            // The recompute runs after the lock is released and takes the lock again itself.
            // RefreshValue then lets the parameter reflect the new contexts.
            UpdateConditionsMetStatus();
            RefreshValue();
        }

        protected sealed override void Fire()
        {
            lock (macroLock)
            {
                // When the conditions are met, no registered context needs action, so firing is
                // skipped.
                if (conditionsMet)
                {
                    return;
                }
                // The selection and the actions run while the lock is held. A state update raised
                // during ModifyOwnership therefore waits for the lock, unless it arrives on the
                // same thread.
                foreach (IOwnershipContext ctx in ownershipContexts.Where(ShouldConsider))
                {
                    ModifyOwnership(ctx);
                }
            }
        }

        protected abstract bool ShouldConsider(IOwnershipContext ownershipContext);

        protected abstract void ModifyOwnership(IOwnershipContext ownershipContext);

        private void UpdateConditionsMetStatus()
        {
            lock (macroLock)
            {
                // An empty set gives false, so with no contexts the parameter stays writable.
                // Example: with two contexts where one still needs action, All gives false.
                var conditionsAreMet = (ownershipContexts.Count != 0)
                                       && ownershipContexts.All(IsConditionMet);

                // The read-only state is updated only when the result changes, not on every state
                // update.
                if (conditionsAreMet == conditionsMet)
                {
                    return;
                }
                UpdateReadOnly(this, conditionsAreMet, true);
                conditionsMet = conditionsAreMet;
            }
        }

        private void OnLocalOwnershipStateUpdated(object o, ParameterValueEventArgs<OwnershipState> eventArgs)
        {
            UpdateConditionsMetStatus();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    lock (macroLock)
                    {
                        // Unsubscribes from every context's state updates before clearing the set,
                        // so later updates no longer reach this object.
                        foreach (var context in ownershipContexts)
                        {
                            context.LocalOwnershipStateParameter.ValueUpdated -= OnLocalOwnershipStateUpdated;
                        }
                        ownershipContexts.Clear();
                    }
                }
            }
            finally
            {
                // The base is disposed in finally, so it runs even if unsubscribing throws.
                base.Dispose(disposing);
            }
        }

        private bool IsConditionMet(IOwnershipContext ownershipContext)
        {
            // A context meets the condition exactly when ShouldConsider would not select it.
            return !ShouldConsider(ownershipContext);
        }
    }
}
