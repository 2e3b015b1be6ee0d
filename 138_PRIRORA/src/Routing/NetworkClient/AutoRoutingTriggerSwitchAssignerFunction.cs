using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.NetworkClient;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.Remote.Routing;
using PRIRORA.UtilsLib;

namespace Routing.NetworkClient
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}


	}

	/// <summary>
	/// Support for automatic routing.
	/// </summary>
	/// <remarks>
	/// Assigned to automatic routing properties: Automatic Route feature, Automatic Route status, and Automatic Route list.
	/// </remarks>
	internal sealed class AutoRoutingTriggerSwitchAssignerFunction : TriggerSwitchAssignerFunction
	{
		#region Constructors
		/// <summary>
		/// Constructor. Creates the auto-routing trigger switch function.
		/// </summary>
		/// <param name="assignmentId">
		/// Function ID.
		/// </param>
		public AutoRoutingTriggerSwitchAssignerFunction(string assignmentId)
			: base(assignmentId, AssignerRegularity.Always, 0, 0, LedStatus.Green, LedStatus.BlinkYellow, null, LedColourType.Standard, legends: null)
		{
			this.IncludeRoutingSubjectNameInLegend = true;

			// All service work for this function runs on this one queue, so connecting, session
			// starts, legend queries and route requests happen in the order they were enqueued.
			this.actionQueue = new PcActionQueue("AutoRouting(" + this.Id + ")", trace, ThreadPriority.Normal);
			// Connecting is queued first, so any task enqueued later by this instance runs after
			// the connection attempt.
			this.actionQueue.EnqueueTask(this.ConnectToServices);
		}
		#endregion

		#region Private classes
		private class AutoRouteQueryServiceCallback : ServiceCallback<IAutoRouteQueryService>, IAutoRouteQueryServiceCallback
		{
			private readonly AutoRoutingTriggerSwitchAssignerFunction owner;

			public AutoRouteQueryServiceCallback(AutoRoutingTriggerSwitchAssignerFunction owner)
			{
				this.owner = owner;
			}

			#region IAutoRouteQueryServiceCallback Members
			public void ProcessMessage(MsgEventArgs e)
			{
				// Callbacks arrive from the remote service; exceptions are traced here rather than
				// thrown back into the connection.
				try
				{
					ThreadManager.AddAndSetDebugName("AutoRouteQueryServiceCallback.ProcessMessage");

					this.owner.SendMessage(e);
				}
				catch (Exception ex)
				{
					AutoRoutingTriggerSwitchAssignerFunction.trace.TraceEvent(TraceEventType.Error, 0, string.Format("ProcessMessage: Encountered exception: {0}", ex));
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			}

			/// <summary>
			/// Handle auto-route query result callback.
			/// </summary>
			/// <param name="subjects">Subject collection contains query scope subjects</param>
			/// <param name="autoRouteSets">Contains sets of subjects queried with their auto routes</param>
			public void HandleQueryResults(SubjectCollection subjects, SubjectAndAutoRoutes[] autoRouteSets)
			{
				try
				{
					ThreadManager.AddAndSetDebugName("AutoRouteQueryServiceCallback.HandleQueryResults");
					// only the first routing subject
					var firstRoutingSubject = subjects.ToArray()[0];
					// Only the first subject and the first route set are used; an empty array
					// throws and is traced by the catch below, leaving the legend as it was.
					this.owner.UpdateAutoRoutingSubject(firstRoutingSubject, autoRouteSets[0].AutoRoutes);
				}
				catch (Exception ex)
				{
					AutoRoutingTriggerSwitchAssignerFunction.trace.TraceEvent(TraceEventType.Error, 0, string.Format("HandleQueryResults: Encountered exception: {0}", ex));
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			}

			/// <summary>
			/// Handle refreshed query result callback.
			/// </summary>
			/// <param name="autoRouteSets">Contains subjects auto routes that are updated by server</param>
			public void HandleRefreshedResults(SubjectAndAutoRoutes[] autoRouteSets)
			{
				try
				{
					ThreadManager.AddAndSetDebugName("AutoRouteQueryServiceCallback.HandleRefreshedResults");
					// An empty refresh is ignored and keeps the current routes and legend.
					var result = autoRouteSets.FirstOrDefault();
					if (result != null)
					{
						this.owner.UpdateAutoRoutes(result.AutoRoutes);
					}
				}
				catch (Exception ex)
				{
					AutoRoutingTriggerSwitchAssignerFunction.trace.TraceEvent(TraceEventType.Error, 0, string.Format("HandleRefreshedResults: Encountered exception: {0}", ex));
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			}

			/// <summary>
			/// Handle removed query result callback.
			/// </summary>
			/// <param name="autoRouteSets">Contains subjects auto routes that are removed by server</param>
			public void HandleRemovedResults(SubjectAndAutoRoutes[] autoRouteSets)
			{
				try
				{
					ThreadManager.AddAndSetDebugName("AutoRouteQueryServiceCallback.HandleRemovedResults");
					// Any removal clears the routes, whichever subjects the server names.
					this.owner.RemoveAutoRoutes();
				}
				catch (Exception ex)
				{
					AutoRoutingTriggerSwitchAssignerFunction.trace.TraceEvent(TraceEventType.Error, 0, string.Format("HandleRemovedResults: Encountered exception: {0}", ex));
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			}
			#endregion
		}

		private class AutoRoutingServiceCallback : ServiceCallback<IAutoRoutingService>, IRoutingServiceCallback
		{
			private readonly AutoRoutingTriggerSwitchAssignerFunction owner;

			public AutoRoutingServiceCallback(AutoRoutingTriggerSwitchAssignerFunction owner)
			{
				this.owner = owner;
			}

			#region IRoutingServiceCallback Members
			public void ProcessMessage(MsgEventArgs e)
			{
				try
				{
					ThreadManager.AddAndSetDebugName("AutoRoutingServiceCallback.ProcessMessage");

					this.owner.SendMessage(e);
				}
				catch (Exception ex)
				{
					AutoRoutingTriggerSwitchAssignerFunction.trace.TraceEvent(TraceEventType.Error, 0, string.Format("ProcessMessage: Encountered exception: {0}", ex));
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			}
			#endregion
		}
		#endregion
		#region Fields

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("AutoRoutingTriggerSwitchAssignerFunction");


		/// <summary>
		/// Legends shown when there is no auto-route.
		/// </summary>
		private static readonly string[] noAutoRouteLegends = { "None", "No auto-route" };

		/// <summary>
		/// Short legend of the auto-routing function.
		/// </summary>
		private const string shortLegend = "AuRt";

		/// <summary>
		/// Legend label of the function.
		/// </summary>
		private const string legendLabel = "Auto-route";

        /// <summary>
        /// Access to the IAutoRouteQueryService service.
        /// </summary>
        private IAccessesService<IAutoRouteQueryService> autoRouteQueryService;
        /// <summary>
        /// Access to the IAutoRoutingService service.
        /// </summary>
        private IAccessesService<IAutoRoutingService> autoRoutingService;

		private readonly PcActionQueue actionQueue;
		/// <summary>
		/// Stays false if connecting failed; the trigger and new subject selections are then
		/// ignored.
		/// </summary>
		private bool servicesConnected;

		#endregion
		private static bool HasSubjects(SubjectCollection subjects)
		{
			return subjects != null && subjects.Count > 0;
		}

		#region Connect output
		/// <summary>
		/// Connects to the remote auto-routing services and registers the callbacks.
		/// </summary>
		private void ConnectToServices()
		{
			try
			{
				// get access to the IAutoRouteQueryService service and
				// register service callback with auto routing query service
				this.autoRouteQueryService = ServiceConnector.ConfigureConnectionToRemoteService<IAutoRouteQueryService, IAutoRouteQueryServiceCallback, AutoRouteQueryServiceCallback>(new AutoRouteQueryServiceCallback(this));

				// get access to the IAutoRoutingService service and
				// register service callback with auto routing service
				this.autoRoutingService = ServiceConnector.ConfigureConnectionToRemoteService<IAutoRoutingService, IRoutingServiceCallback, AutoRoutingServiceCallback>(new AutoRoutingServiceCallback(this));

				this.servicesConnected = true;
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "ConnectToServices: {0}", ex);
			}
		}
		#endregion

		#region Properties

		private Subject AutoRoutingSubject { get; set; }
		private AutoRoute[] AutoRoutes { get; set; }

        /// <summary>
        /// Whether to display the name of the subject being routed
        /// </summary>
        public bool IncludeRoutingSubjectNameInLegend { get; set; }

        #endregion
        #region Overrides

        /// <summary>
        /// The operation is triggered. Extract auto-route, send it to the service object.
        /// </summary>
        protected override void TriggerInput()
		{
			// The routes are read once, so the queued request sends the routes present at the
			// press even if a callback replaces them before it runs.
			var autoRoutes = this.AutoRoutes;
			var func = new Action<IAutoRoutingService>((service) =>
			{
				service.MakeAutoRoute(autoRoutes.ToArray(), int.MinValue);
			});

			// A press with no routes yet, or after removal, sends nothing.
			if (this.servicesConnected && // connected to services
				autoRoutes != null)
			{
				this.actionQueue.EnqueueTask(() => this.autoRoutingService.AccessService(func));
			}
        }
		#endregion
		public void ProcessInputSubjects(SubjectCollection subjects)
		{
			// Selections that arrive before the connection task has completed are dropped, not
			// queued.
			if (!this.servicesConnected)
			{
				return;
			}

			this.actionQueue.EnqueueTask(() =>
			{
				// An empty or null selection shows the no-route legends instead of starting a
				// session.
				if (!HasSubjects(subjects))
				{
					this.QueryAutoRoutesFailed();
					return;
				}

				try
				{
					// The routing session is started only when the query session started; a failed
					// query session returns early so the failure legend is set once.
					if (!this.autoRouteQueryService.AccessService(service =>
						{
							if (!(service as IService).StartSession(subjects))
							{
								this.QueryAutoRoutesFailed();
								return false;
							}
							return true;
						}))
					{
						return;
					}

					this.autoRoutingService.AccessService(service =>
						{
							if (!(service as IMultipleSessionService).StartSession(subjects, int.MinValue))
							{
								this.QueryAutoRoutesFailed();
							}
						});
				}
				catch (Exception ex)
				{
					// Only the message is traced here, unlike the callbacks, which trace the whole
					// exception.
					trace.TraceEvent(TraceEventType.Error, 0, "ProcessInputSubjects: {0}", ex.Message);
				}
			});
		}



		private void UpdateAutoRoutingSubject(Subject subject, IEnumerable<AutoRoute> autoRoutes)
		{
			this.AutoRoutingSubject = subject;

			// A null first subject is treated as no route.
			if (this.AutoRoutingSubject == null)
			{
				this.QueryAutoRoutesFailed();
				return;
			}

			this.UpdateAutoRoutes(autoRoutes);
		}

		private void UpdateAutoRoutes(IEnumerable<AutoRoute> autoRoutes)
		{
			// A null route sequence throws here; the calling callback traces it.
			this.AutoRoutes = autoRoutes.ToArray();

			if (this.AutoRoutes == null || this.AutoRoutes.Length == 0)
			{
				this.QueryAutoRoutesFailed();
				return;
			}

			// The legend is rebuilt after every route update, so it follows the current subject
			// name.
			this.QuerySubjectName();
		}

		private void RemoveAutoRoutes()
		{
			this.AutoRoutes = null;

			this.QueryAutoRoutesFailed();
		}


		private void QuerySubjectName()
		{
			var subject = this.AutoRoutingSubject;
			if (subject == null)
			{
				return;
			}

			// The name lookup is queued rather than run on the callback thread, keeping service
			// access on the action queue.
			this.actionQueue.EnqueueTask(() =>
					this.autoRouteQueryService.AccessService(service =>
						{
							var subjectName = service.GetSubjectName(subject);
							if (subjectName == null)
							{
								// On a null name the validity and legends are left as they were.
								trace.TraceEvent(TraceEventType.Error, 0, "Session has started, but auto-routing function could not be enabled.");
								return false;
							}

							var autoLegend = new AutoRoutingLegendCompactor(subjectName);
							// With the name shown, "Insert Main" gives "Auto-route Ins Main".
							var legend = this.IncludeRoutingSubjectNameInLegend ? string.Format("{0} {1}", legendLabel, autoLegend) : legendLabel;
							// Validity is set before the legends, matching the order used by the
							// failure path.
							this.SetValidity(true);
							this.ReplaceLegends(new[] { shortLegend, legend }, prepareAgain: true);
							return true;
						}));
		}


		/// <summary>
		/// Marks the function invalid and shows the no-route legends, saved to state.
		/// </summary>
		private void QueryAutoRoutesFailed()
		{
			this.SetValidity(false);
			this.ReplaceLegends(noAutoRouteLegends, prepareAgain: true);
		}
	}
}
