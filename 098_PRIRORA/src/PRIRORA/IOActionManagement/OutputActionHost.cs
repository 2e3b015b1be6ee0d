/*
 * Holds one output action for a subclass, creating or editing it through OutputActionManager and
 * hooking its DoFire so that firing reaches ApplyActionToOutput with the current settings.
 * actionLock serialises building, destroying and the settings read on fire.
 */
using System;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
	public abstract class OutputActionHost : ActionHost<OutputAction, OutputActionEventArgs>
	{
		private OutputAction action;
		private readonly object actionLock = new object();
		internal abstract ITriggerSignalSource ListDeployment { get; }
		protected OutputActionHost()
		{
		}

		public sealed override OutputAction Action
		{
			get { return action; }
		}

		private void SetAction(OutputAction value)
		{
			action = value;
		}

		public sealed override bool BuildOrEditAction(OutputActionEventArgs outputActionEventArgs)
		{
			if (outputActionEventArgs == null)
			{
				throw new ArgumentNullException("outputActionEventArgs");
			}

			if (!ProcessesSettings(outputActionEventArgs))
			{
				throw new ArgumentException("Can not process " + outputActionEventArgs.GetType());
			}

			lock (actionLock)
			{
				// An edit keeps the DoFire handler already set on the action; only a newly created
				// action is hooked to OnDoFire.
				var actionExisted = Action != null;
				OutputAction.DoFireFn doFireHandler = actionExisted ? Action.DoFire : null;

				SetAction(actionExisted
					? OutputActionManager.Edit(Action.Uid, outputActionEventArgs)
					: OutputActionManager.Create(outputActionEventArgs));

				if (Action != null)
				{
					Action.DoFire = actionExisted ? doFireHandler : OnDoFire;
				}

				return true;
			}
		}

		public override bool DestroyAction()
		{
			lock (actionLock)
			{
				if (Action == null)
					return false;

				// Unhooked before deletion so that a fire racing with teardown no longer reaches
				// this host.
				Action.DoFire = null;
				OutputActionManager.Delete(Action.Uid);
				SetAction(null);
				return true;
			}
		}

		private void OnDoFire(int value)
		{
			OutputActionEventArgs settings;

			// Settings are read under the lock but applied after it, so the subclass's output code
			// runs without holding actionLock; a fire after DestroyAction finds no action and
			// returns.
			lock (actionLock)
			{
				OutputAction actionLocal = Action;
				if (actionLocal == null)
					return;
				settings = actionLocal.Settings;

				if (settings == null)
					return;
			}

			ApplyActionToOutput(settings);
		}

		protected abstract void ApplyActionToOutput(OutputActionEventArgs actionSettings);

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					DestroyAction();
				}
			} finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
