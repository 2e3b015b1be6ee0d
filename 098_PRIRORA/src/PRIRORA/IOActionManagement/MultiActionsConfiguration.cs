/*
 * Keeps a fixed number of action slots, each holding a host that a subclass builds from settings,
 * and lets callers configure, query, fire and tear down the actions in those slots. A
 * ReaderWriterLockSlim guards the slot array. Queries such as Settings run inside its Read()
 * scope. ConfigureAction and the deconfigure methods take the upgradeable side, so only one of
 * them runs at a time, and switch to the write side only to swap or clear a slot. DestroyingAction
 * is raised before a host is removed and BuiltAction after a new host is built. The input and
 * output subclasses pick the host type from the runtime type of the settings and add event lookup,
 * routing and firing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IOActionManagement;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.IOActionManagement
{
	/// <summary>
	/// Base for an array of action slots, where each TActionHost wraps one TAction built from
	/// TActionSettings and a slot stays null until it is configured.
	/// </summary>
	public abstract class MultiActionsConfiguration<TAction, TActionHost, TActionSettings> : IDisposable
		where TAction : ActionBase<TActionSettings>
		where TActionHost : ActionHost<TAction, TActionSettings>
		where TActionSettings : class
	{
		/// <summary>
		/// One slot per action index; the length is fixed at construction and a null entry means
		/// that index is not configured.
		/// </summary>
		private readonly TActionHost[] actionHosts;
		private EventHandler<ActionConfigurationEventArgs> builtAction;
		private EventHandler<ActionConfigurationEventArgs> destroyingAction;
		private readonly ReaderWriterLockSlim actionHostsLock = new ReaderWriterLockSlim();

		protected MultiActionsConfiguration(int actionCount)
		{
			actionHosts = new TActionHost[actionCount];
		}

		public int ActionCount
		{
			get { return actionHosts.Length; }
		}

		public TActionHost[] ActionHosts
		{
			// Returns a shallow copy, so callers can't replace slots, but the hosts inside it are
			// the live instances.
			get { return (TActionHost[]) actionHosts.Clone(); }
		}

		public TActionSettings[] ValidSettings
		{
			get
			{
				using (actionHostsLock.Read())
				{
					// Skips empty slots and hosts without an action, so positions in the result do
					// not line up with action indices.
					return actionHosts
						.WhereNotNull()
						.Select(a => a.Action)
						.WhereNotNull()
						.Select(a => a.Settings)
						.ToArray();
				}
			}
		}

		/// <summary>
		/// Unlike ValidSettings, this has one entry per slot, with null where the slot or its
		/// action is empty, so list index equals action index; for 3 slots with only slot 1
		/// configured the result is [null, s1, null].
		/// </summary>
		public List<TActionSettings> Settings
		{
			get
			{
				List<TActionSettings> settings = new List<TActionSettings>();
				using (actionHostsLock.Read())
				{
					foreach (TActionHost actionHost in actionHosts)
					{
						if (actionHost == null)
						{
							settings.Add(null);
							continue;
						}
						
						var action = actionHost.Action;
						settings.Add(action != null ? action.Settings : null);
					}
				}

				return settings;
			}
		}

		internal TActionHost GetActionHost(int actionIndex)
		{
			// Only the upper bound is checked here; a negative index reaches the array access and
			// fails there with IndexOutOfRangeException.
			if (actionIndex >= actionHosts.Length)
			{
				throw new ArgumentOutOfRangeException("actionIndex");
			}

			using (actionHostsLock.Read())
			{
				return actionHosts[actionIndex];
			}
		}

		public TAction GetAction(int actionIndex)
		{
			var actionHost = GetActionHost(actionIndex);
			return actionHost != null ? actionHost.Action : null;
		}

		public TAction GetActionByUid(int actionUid)
		{
			// Linear search for the first slot whose action has this Uid; returns null when none
			// matches.
			var actionHost = actionHosts.FirstOrDefault(e => e != null && e.Action != null && e.Action.Uid == actionUid);
			return actionHost != null ? actionHost.Action : null;
		}

		/// <summary>
		/// Builds a host when the slot is empty, replaces the host when it can't process this
		/// settings type, and otherwise edits the existing action in place.
		/// </summary>
		public void ConfigureAction(int actionIndex, TActionSettings actionSettings)
		{
			if (actionIndex >= actionHosts.Length)
			{
				throw new ArgumentOutOfRangeException("actionIndex");
			}

			// Stays true when a host was built, so BuiltAction is raised for new or replaced hosts
			// but not for plain edits.
			bool configNeedsSaving = true;

			// The upgradeable read lock admits one configure or deconfigure at a time, while plain
			// readers can continue until the write step.
			actionHostsLock.EnterUpgradeableReadLock();
			try
			{
				var actionHost = actionHosts[actionIndex];
				if (actionHost == null)
				{
					using (actionHostsLock.Write())
					{
						actionHosts[actionIndex] = actionHost = BuildActionHost(actionIndex, actionSettings);
					}
				}
				else if (!actionHost.ProcessesSettings(actionSettings))
				{
					// Raised while the old host is still in its slot, so handlers can still reach
					// it before it is destroyed.
					OnDestroyingAction(new ActionConfigurationEventArgs(actionIndex));

					using (actionHostsLock.Write())
					{
						// Destroys and disposes the old host before the new one takes the slot.
						RemoveHostAt(actionIndex);
						actionHosts[actionIndex] = actionHost = BuildActionHost(actionIndex, actionSettings);
					}
				}
				else
				{
					configNeedsSaving = false;
				}

				// BuildActionHost can return null, and the input subclass does so when it has no
				// fire handler; the slot is then left empty, and on the replace path the old host
				// is already gone.
				if (actionHost == null)
					throw new NotSupportedException("Indicated type of action is not supported.");
				// Runs on all three paths: it creates the action on a new host or edits it on a
				// reused one.
				actionHost.BuildOrEditAction(actionSettings);
			} finally
			{
				actionHostsLock.ExitUpgradeableReadLock();
			}

			// Raised after the lock is released, so handlers run without holding it.
			if (configNeedsSaving)
			{
				OnBuiltAction(new ActionConfigurationEventArgs(actionIndex));
			}
		}

		/// <summary>
		/// True only when the slot holds an action whose Uid matches, so a caller can check that an
		/// index still refers to the action it knows.
		/// </summary>
		public bool ActionIsConfigured(int actionIndex, int actionUid)
		{
			if (actionIndex >= actionHosts.Length)
			{
				throw new ArgumentOutOfRangeException("actionIndex");
			}

			using (actionHostsLock.Read())
			{
				var actionHost = actionHosts[actionIndex];
				if (actionHost == null)
					return false;

				TAction action = actionHost.Action;

				return action != null && action.Uid == actionUid;
			}
		}

		public void DeconfigureAction(int actionIndex)
		{
			if (actionIndex >= actionHosts.Length)
			{
				throw new ArgumentOutOfRangeException("actionIndex");
			}

			actionHostsLock.EnterUpgradeableReadLock();
			try
			{
				// An empty slot returns quietly and raises no event.
				if (actionHosts[actionIndex] == null)
					return;

				// Handlers are notified before the write lock is taken and the host is destroyed.
				OnDestroyingAction(new ActionConfigurationEventArgs(actionIndex));

				actionHostsLock.EnterWriteLock();
				try
				{
					RemoveHostAt(actionIndex);
				} finally
				{
					actionHostsLock.ExitWriteLock();
				}
			} finally
			{
				actionHostsLock.ExitUpgradeableReadLock();
			}
		}

		/// <summary>
		/// Collects the configured indices first, raises DestroyingAction for each of them, and
		/// then removes them all under a single write lock; with no configured slot nothing is
		/// raised.
		/// </summary>
		public void DeconfigureAllActions()
		{
			actionHostsLock.EnterUpgradeableReadLock();
			try
			{
				int[] actionIndices = actionHosts
					.Select((a, i) => new { ActionHost = a, Index = i })
					.Where(d => d.ActionHost != null)
					.Select(d => d.Index)
					.ToArray();

				if (actionIndices.Length == 0)
					return;

				foreach (var actionIndex in actionIndices)
				{
					OnDestroyingAction(new ActionConfigurationEventArgs(actionIndex));
				}

				actionHostsLock.EnterWriteLock();
				try
				{
					foreach (var actionIndex in actionIndices)
					{
						RemoveHostAt(actionIndex);
					}
				} finally
				{
					actionHostsLock.ExitWriteLock();
				}
			} finally
			{
				actionHostsLock.ExitUpgradeableReadLock();
			}
		}

		/// <summary>
		/// Callers hold the write lock. The action is destroyed before the host is disposed, and
		/// then the slot is cleared; empty slots are ignored.
		/// </summary>
		private void RemoveHostAt(int actionIndex)
		{
			var actionHost = actionHosts[actionIndex];
			if (actionHost == null)
				return;

			actionHost.DestroyAction();
			actionHost.Dispose();
			actionHosts[actionIndex] = null;
		}

		/// <summary>
		/// Picks the host type for the settings; returning null or throwing NotSupportedException
		/// both make ConfigureAction fail.
		/// </summary>
		protected abstract TActionHost BuildActionHost(int actionIndex, TActionSettings actionSettings);

		public event EventHandler<ActionConfigurationEventArgs> BuiltAction
		{
			add
			{
				// Lock-free subscribe: the handler is combined onto a snapshot and published with
				// CompareExchange, retrying whenever another thread changed the field in between,
				// so no concurrent add or remove is lost.
				EventHandler<ActionConfigurationEventArgs> eventHandler = builtAction;
				EventHandler<ActionConfigurationEventArgs> eventHanderPrev;
				do
				{
					eventHanderPrev = eventHandler;
					EventHandler<ActionConfigurationEventArgs> eventHandlerUpdated = eventHanderPrev + value;
					eventHandler = Interlocked.CompareExchange(ref builtAction, eventHandlerUpdated, eventHanderPrev);
				} while (eventHandler != eventHanderPrev);
			}
			remove
			{
				EventHandler<ActionConfigurationEventArgs> eventHandler = builtAction;
				EventHandler<ActionConfigurationEventArgs> eventHanderPrev;
				do
				{
					eventHanderPrev = eventHandler;
					// Same retry loop as add, with the handler removed from the snapshot.
					EventHandler<ActionConfigurationEventArgs> eventHandlerUpdated = eventHanderPrev - value;
					eventHandler = Interlocked.CompareExchange(ref builtAction, eventHandlerUpdated, eventHanderPrev);
				} while (eventHandler != eventHanderPrev);
			}
		}

		private void OnBuiltAction(ActionConfigurationEventArgs e)
		{
			// Copies the field first so a concurrent remove cannot null it between the check and
			// the call.
			EventHandler<ActionConfigurationEventArgs> eventDelegate = builtAction;
			if (eventDelegate != null)
				eventDelegate(this, e);
		}

		/// <summary>
		/// Uses the same compare-exchange add and remove as BuiltAction.
		/// </summary>
		public event EventHandler<ActionConfigurationEventArgs> DestroyingAction
		{
			add
			{
				EventHandler<ActionConfigurationEventArgs> eventHandler = destroyingAction;
				EventHandler<ActionConfigurationEventArgs> eventHanderPrev;
				do
				{
					eventHanderPrev = eventHandler;
					EventHandler<ActionConfigurationEventArgs> eventHandlerUpdated = eventHanderPrev + value;
					eventHandler = Interlocked.CompareExchange(ref destroyingAction, eventHandlerUpdated, eventHanderPrev);
				} while (eventHandler != eventHanderPrev);
			}
			remove
			{
				EventHandler<ActionConfigurationEventArgs> eventHandler = destroyingAction;
				EventHandler<ActionConfigurationEventArgs> eventHanderPrev;
				do
				{
					eventHanderPrev = eventHandler;
					EventHandler<ActionConfigurationEventArgs> eventHandlerUpdated = eventHanderPrev - value;
					eventHandler = Interlocked.CompareExchange(ref destroyingAction, eventHandlerUpdated, eventHanderPrev);
				} while (eventHandler != eventHanderPrev);
			}
		}

		private void OnDestroyingAction(ActionConfigurationEventArgs e)
		{
			EventHandler<ActionConfigurationEventArgs> eventDelegate = destroyingAction;
			if (eventDelegate != null)
				eventDelegate(this, e);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Tears down all hosts before clearing the handlers, so subscribers still receive
		/// DestroyingAction for each configured slot; with disposing false nothing is done.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DeconfigureAllActions();
				builtAction = null;
				destroyingAction = null;
			}
		}
	}

	/// <summary>
	/// Input variant: every host it builds is given the fire handler passed to the constructor.
	/// </summary>
	public sealed class MultiInputActionsConfiguration : MultiActionsConfiguration<InputAction, InputActionHost, InputActionEventArgs>
	{
		private InputAction.FireHandler inputActionFireHandler;

		public MultiInputActionsConfiguration(int actionCount, InputAction.FireHandler inputActionFireHandler) : base(actionCount)
		{
			InputActionFireHandler = inputActionFireHandler;
		}

		/// <summary>
		/// Returns the first index whose action's Data is an EventInfo with this event id and a
		/// matching module; -1 when none matches. A null eventModuleUniqueId matches only a plain
		/// EventInfo, not an EventModuleInfo, while a value needs an EventModuleInfo with that
		/// module id. For example, (5, 7) finds an EventModuleInfo with event 5 and module 7, while
		/// (5, null) skips it.
		/// </summary>
		public int GetActionIndexFromEventModuleInfo(int eventUniqueId, int? eventModuleUniqueId)
		{
			int actionIndex = -1;

			for (int i = 0; i < ActionHosts.Length; i++)
			{
				if (ActionHosts[i] == null || ActionHosts[i].Action == null)
					continue;

				var generic = ActionHosts[i].Action.Data as PRIRORA.NetworkTypes.EventLib.EventInfo;
				var eventModuleInfo = generic as PRIRORA.NetworkTypes.EventLib.EventModuleInfo;
				
				bool eventIsSame = generic != null && generic.EventUniqueId == eventUniqueId;
				bool eventModuleIgnoredOrIsSame = eventModuleInfo == null && eventModuleUniqueId == null || eventModuleInfo != null && eventModuleInfo.EventModuleUniqueId == eventModuleUniqueId;
				if (eventIsSame && eventModuleIgnoredOrIsSame)
				{
					actionIndex = i;
					break;
				}
			}

			return actionIndex;
		}

		public bool GetActionIsRoutable(int actionIndex)
		{
			InputActionHost host = GetActionHost(actionIndex);
			// False for an empty slot as well as for a host that is not routable.
			return host != null && host.IsRoutable;
		}

		public PRIRORA.RoutingEngine.IO.ITriggerSignalDest GetRoutableDest(int actionIndex)
		{
			InputActionHost host = GetActionHost(actionIndex);
			if (host == null)
				return null;
			return host.TriggerSignalDest;
		}

		public InputAction.FireHandler InputActionFireHandler
		{
			get { return inputActionFireHandler; }
			private set { inputActionFireHandler = value; }
		}

		protected override InputActionHost BuildActionHost(int actionIndex, InputActionEventArgs actionSettings)
		{
			// Read once into a local; once Dispose has cleared the handler no host is built, and
			// ConfigureAction then throws NotSupportedException.
			InputAction.FireHandler inputActionFireHandler = InputActionFireHandler;
			if (inputActionFireHandler == null)
				return null;

			if (actionSettings is GpioInputActionEventArgs)
				return new GpiInputActionHost(actionIndex, inputActionFireHandler);
			if (actionSettings is MidiInputActionEventArgs)
				return new MidiInputActionHost(actionIndex, inputActionFireHandler);
			if (actionSettings is EventInputActionEventArgs)
				return new EventInputActionHost(inputActionFireHandler);

			// Reached for any settings type not matched above, including null settings.
			throw new NotSupportedException("Unknown input action settings type");
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Cleared before base disposal, so no new host can be built while the existing
					// ones are torn down.
					InputActionFireHandler = null;
				}
			} finally
			{
				base.Dispose(disposing);
			}
		}
	}
	
	/// <summary>
	/// Output variant: its hosts need no handler, and its actions can be fired by index.
	/// </summary>
	public sealed class MultiOutputActionsConfiguration : MultiActionsConfiguration<OutputAction, OutputActionHost, OutputActionEventArgs>
	{
		public MultiOutputActionsConfiguration(int actionCount) : base(actionCount)
		{
		}

		/// <summary>
		/// Uses the same matching rule as the input variant's lookup.
		/// </summary>
		public int GetActionIndexFromEventModuleInfo(int eventUniqueId, int? eventModuleUniqueId)
		{
			int actionIndex = -1;

			for (int i = 0; i < ActionHosts.Length; i++)
			{
				if (ActionHosts[i] == null || ActionHosts[i].Action == null)
					continue;

				var generic = ActionHosts[i].Action.Data as PRIRORA.NetworkTypes.EventLib.EventInfo;
				var eventModuleInfo = generic as PRIRORA.NetworkTypes.EventLib.EventModuleInfo;

				bool eventIsSame = generic != null && generic.EventUniqueId == eventUniqueId;
				bool eventModuleIgnoredOrIsSame = eventModuleInfo == null && eventModuleUniqueId == null || eventModuleInfo != null && eventModuleInfo.EventModuleUniqueId == eventModuleUniqueId;
				if (eventIsSame && eventModuleIgnoredOrIsSame)
				{
					actionIndex = i;
					break;
				}
			}

			return actionIndex;
		}

		public bool GetActionIsRoutable(int actionIndex)
		{
			OutputActionHost host = GetActionHost(actionIndex);
			return host != null && host.IsRoutable;
		}

		public PRIRORA.RoutingEngine.IO.ITriggerSignalSource GetRoutableSource(int actionIndex)
		{
			OutputActionHost host = GetActionHost(actionIndex);
			if (host == null)
				return null;
			// The host's ListDeployment serves as the routing source; null is returned for an
			// empty slot.
			return host.ListDeployment;
		}

		protected override OutputActionHost BuildActionHost(int actionIndex, OutputActionEventArgs actionSettings)
		{
			if (actionSettings is GpioOutputActionEventArgs)
				return new GpiOutputActionHost(actionIndex);
			if (actionSettings is MidiOutputActionEventArgs)
				return new MidiOutputActionHost(actionIndex);
			// Event output hosts are built without an index.
			if (actionSettings is EventOutputActionEventArgs)
				return new EventOutputActionHost();

			throw new NotSupportedException("Unknown input action settings type");
		}

		public void FireAction(int actionIndex)
		{
			// Does nothing for an empty slot or for a host without an action.
			OutputAction action = GetAction(actionIndex);
			if (action != null)
				action.Fire();
		}

		/// <summary>
		/// A true bypass[i] skips slot i, and slots past the end of the array are fired. With
		/// ActionCount 4 and bypass {false, true}, slots 0, 2 and 3 fire.
		/// </summary>
		public void FireAllActions(bool[] bypass)
		{
			for (int i = 0; i < ActionCount; i++)
			{
				if (bypass.Length <= i || !bypass[i])
				{
					FireAction(i);
				}
			}
		}
	}
}
