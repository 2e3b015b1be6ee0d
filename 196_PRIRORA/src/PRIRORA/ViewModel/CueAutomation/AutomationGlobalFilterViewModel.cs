/*
 * Keeps one lazily created instance that, once loaded, creates a store/recall filter assigner
 * control and assigns it to the "Global Filter Fine" name. Display-change events from that control
 * are passed to the thread pool. There, a worker takes the shared scene-filter lock, stores any
 * new scene filter arguments, and then either updates the existing data table or builds a new one.
 * Load may run only once, and a second call throws.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using System.Threading;

namespace PRIRORA.ViewModel.CueAutomation
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
	/// <summary>
	/// View model for the global filter.
	/// </summary>
	public class AutomationGlobalFilterViewModel : AutomationStoreRecallFilterViewModelBase
	{
		private AutomationGlobalFilterViewModel() { }

		/// <summary>
		/// The default Lazy&lt;T&gt; mode is thread-safe, so only one instance is built even if
		/// several threads read Instance at the same time.
		/// </summary>
		private static readonly Lazy<AutomationGlobalFilterViewModel> mInstanceLazy = new Lazy<AutomationGlobalFilterViewModel>(() => new AutomationGlobalFilterViewModel());

		private static readonly SeverityTraceSource mTrace = new SeverityTraceSource("AutomationGlobalFilterViewModel");

		/// <summary>
		/// Instance property.
		/// </summary>
		public static AutomationGlobalFilterViewModel Instance
		{
			get
			{
				return mInstanceLazy.Value;
			}
		}

		/// <summary>
		/// Perform final initialisation, creating and assigning the global filter control.
		/// </summary>
		public override void Load()
		{
			// Base loading runs before the check, so a repeated call still runs it once more
			// before throwing.
			base.Load();

			if (SceneControl != null)
			{
				throw new InvalidOperationException(GetType() + " has already been loaded");
			}

			SceneControl = new AutoEventAssignerControl("GlobalStoreRecallFilter", AssignerRegularity.GraphicEqualizerRetroLine, 0, 0);
			SceneControl.DisplayChanged += Background_Display;
			Assigner.TheAssigner.AssignByName(SceneControl, "Global Filter Fine", AssignerRegularity.GraphicEqualizerRetroLine,
				0, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.AutomixAndFilters);
		}

		private void Background_Display(object sender, ValueEventArgs e)
		{
			// Returning at once keeps the event raiser unblocked, and queued workers then run one
			// at a time on the lock.
			ThreadPool.QueueUserWorkItem(o => DoBackgroundDisplay(e));
		}

		private void DoBackgroundDisplay(ValueEventArgs o)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("Auto Global Filter Background Display");
				mTrace.TraceEvent(TraceEventType.Information, 0, "Got global display data...");
				lock (m_sceneFilterArgsLock)
				{
					var sceneFilterValueEventArgs = o as SceneFilterValueEventArgs;
					if (sceneFilterValueEventArgs != null)
					{
						// Events of another type keep the previously stored arguments, and if none
						// were ever stored the worker does nothing.
						SceneFilterArgs = sceneFilterValueEventArgs;
					}
					if (SceneFilterArgs != null)
					{
						// A table is created when a refresh is forced, when there is no table,
						// when an update returns false, or when an update throws and is not
						// rethrown.
						if (!SceneFilterArgs.RefreshDataTable)
						{
							mTrace.TraceEvent(TraceEventType.Information, 0, "  Attempting to Update the global data table...");
							try
							{
								if (StoreRecallFilterDataTable != null)
								{
									mTrace.TraceEvent(TraceEventType.Information, 0, "  Update the global data table...");
									if (UpdateStoreRecallFilterDataTable(false))
									{
										return;
									}
									mTrace.TraceEvent(TraceEventType.Information, 0, "Update of global data table failed.");
								}
							}
							catch (Exception e)
							{
								mTrace.TraceEvent(TraceEventType.Error, 0, "Failed to update global filter data table {0}", e);

								if (ProcessUtil.UnhandledExceptionsTerminateProcess)
								{
									// The rethrow skips table creation and is logged again by the
									// outer catch.
									throw;
								}
							}
						}
						else
						{
							mTrace.TraceEvent(TraceEventType.Information, 0, "  Forcing a refresh of the global data table...");
						}

						try
						{
							mTrace.TraceEvent(TraceEventType.Information, 0, "  Create a new global data table...");
							CreateNewStoreRecallFilterDataTable();
						}
						catch (Exception e)
						{
							mTrace.TraceEvent(TraceEventType.Error, 0, "Failed to create new global filter data table {0}", e);

							if (ProcessUtil.UnhandledExceptionsTerminateProcess)
							{
								throw;
							}
						}
					}
				}
			}
			catch (Exception x)
			{
				mTrace.TraceEvent(TraceEventType.Error, 0, "BackgroundDisplay: Encountered exception: {0}", x);
			}
			finally
			{
				// Clearing the name stops the pool thread from carrying it into unrelated work
				// items.
				ThreadManager.ClearDebugName();
			}
		}
	}
}
