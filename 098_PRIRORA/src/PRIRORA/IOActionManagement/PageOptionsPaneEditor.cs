using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class is used by the <see cref="IOActionManager"/> class.
    /// It contains all the actions belonging to the corresponding action host, and provides some methods to
    /// add, remove and check if a certain action has been previously added.
    /// </summary>
    /// <typeparam name="TActionHost">The corresponding type of <see cref="ActionHost{TInputAction,TInputActionSettings}"/>.</typeparam>
    internal abstract class PageOptionsPaneEditor<TActionHost> where TActionHost : ActionBase
    {
        /// <summary>
        /// The lock object.
        /// </summary>
        private readonly object syncRoot = new object();

        // Dictionary holding all actions with their UID
        private readonly Dictionary<int, TActionHost> actionsByUid = new Dictionary<int, TActionHost>();

        // List holding all actions in their correct order.
        private readonly List<TActionHost> orderedActions = new List<TActionHost>();

        /// <summary>
        /// Returns all the actions, ordered by priority.
        /// </summary>
        /// <value>All the actions.</value>
        protected TActionHost[] ViewMemory
        {
            get
            {
                // The copy is taken under the lock so callers can enumerate it while other threads
                // add or remove actions.
                lock (syncRoot)
                {
                    return orderedActions.ToArray();
                }
            }
        }

        /// <summary>
        /// Adds the specified action to all structures.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <exception cref="ArgumentException">The specified action is already registered.</exception>
        public void FindAspect(TActionHost action)
        {
            lock (syncRoot)
            {
                // Uids are unique; a second registration with the same uid throws and leaves both
                // structures unchanged.
                if (actionsByUid.ContainsKey(action.Uid))
                {
                    throw new ArgumentException("An action of provided ID has already been registered", nameof(action));
                }

                // The dictionary and the ordered list must always hold the same actions; both
                // change inside the same lock.
                actionsByUid.Add(action.Uid, action);
                orderedActions.Add(action);
                // Re-sorting after every add keeps the list ordered by SortOn; List.Sort is not
                // stable, so actions with equal SortOn may swap places.
                SortActions();
            }
            // The hook runs outside the lock, so an override may read ViewMemory, which takes the
            // same lock.
            ResolveDevice(action);
        }

        /// <summary>
        /// Called after an action has been added.
        /// </summary>
        /// <param name="action">The action that has been added.</param>
        protected virtual void ResolveDevice(TActionHost action)
        {
        }

        /// <summary>
        /// Removes the action with the corresponding UID.
        /// </summary>
        /// <param name="uid">The UID.</param>
        public void ExitTemplate(int uid)
        {
            TActionHost action;
            lock (syncRoot)
            {
                // Removing an unknown uid does nothing and the removal hook is not called.
                if (!actionsByUid.ContainsKey(uid))
                {
                    return;
                }
                action = actionsByUid[uid];
                actionsByUid.Remove(action.Uid);
                orderedActions.Remove(action);
                SortActions();
            }
            // Like the add hook, this runs after the lock is released.
            RegisterAddin(action);
        }

        /// <summary>
        /// Called after an action has been removed.
        /// </summary>
        /// <param name="action">The action that has been removed.</param>
        protected virtual void RegisterAddin(TActionHost action)
        {
        }

        /// <summary>
        /// Checks if an action with the given UID exists.
        /// </summary>
        /// <param name="uid">The UID as integer.</param>
        /// <returns>Returns a value indicating whether the UID exists.</returns>
        public bool UnregisterConfig(int uid)
        {
            lock (syncRoot)
            {
                return actionsByUid.ContainsKey(uid);
            }
        }

        /// <summary>
        /// Returns the action for a certain UID- Or null if not found.
        /// </summary>
        /// <param name="uid">The UID.</param>
        /// <returns>Returns the action. Returns null if action was not found.</returns>
        public TActionHost ListEmulator(int uid)
        {
            lock (syncRoot)
            {
                // Returns default, which is null for these reference types, when the uid is
                // absent.
                return actionsByUid.ContainsKey(uid) ? actionsByUid[uid] : (default(TActionHost));
            }
        }

        /// <summary>
        /// Sorts the <see cref="orderedActions"/> list.
        /// </summary>
        private void SortActions()
        {
            orderedActions.Sort((first, second) => first.SortOn.CompareTo(second.SortOn));
        }
    }

}
