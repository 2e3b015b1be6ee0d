/*
 * Holds a set of imported components that is stored exactly once and hands it to callers.
 * StoreComponents publishes the Container under syncRoot, then runs every callback queued by
 * CallWhenReady and drops the queue. Call runs a delegate only if the components are already
 * there. CallWhenReady runs it at once or defers it until StoreComponents runs. The extension
 * methods wrap these calls to fetch one component or service accessor from the Container, either
 * synchronously or on a pool thread.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
	public class Imports
	{
		/// <summary>
		/// Signature shared by every consumer; it receives the stored Container.
		/// </summary>
		public delegate void Callback(Container importedComponents);

		/// <summary>
		/// Stores the components and fires the pending callbacks. A second call throws
		/// InvalidOperationException even if it passes the same Container, because
		/// importedComponents is never reset.
		/// </summary>
		public void StoreComponents(Container components)
		{
			PriroraAssert.Assert(components != null, "components is null");

			Callback componentsAvailableCaller;
			lock(syncRoot)
			{
				if (importedComponents != null)
					throw new InvalidOperationException("Components may only be set once");

				importedComponents = components;
				// The callback chain is copied while the lock is held, so callbacks added later
				// cannot be lost. Any CallWhenReady after this point sees importedComponents and
				// runs immediately instead of queueing.
				componentsAvailableCaller = this.componentsAvailable;
			}

			try
			{
				// Callbacks run outside the lock, so a callback that calls back into Call or
				// CallWhenReady cannot deadlock. An exception from a callback propagates to the
				// caller of StoreComponents.
				if (componentsAvailableCaller != null)
					componentsAvailableCaller(components);
			}
			finally
			{
				lock(syncRoot)
				{
					// Clearing in finally drops the queued delegates even when a callback throws,
					// so they are never invoked twice.
					this.componentsAvailable = null;
				}
			}
		}

		/// <summary>
		/// Returns false without invoking the callback when nothing is stored yet. The callback
		/// runs outside the lock on the caller's thread.
		/// </summary>
		public bool Call(Callback callback)
		{
			Container components;
			lock(syncRoot)
			{
				if (importedComponents == null)
					return false;
				components = importedComponents;
			}

			callback(components);
			return true;
		}

		/// <summary>
		/// Returns this so calls can be chained. If nothing is stored, the callback is queued and
		/// later runs on whichever thread calls StoreComponents.
		/// </summary>
		public Imports CallWhenReady(Callback callback)
		{
			PriroraAssert.Assert(callback != null, "callback is null");

			Container components;
			lock(syncRoot)
			{
				if (importedComponents == null)
				{
					this.componentsAvailable += callback;
					return this;
				}
				components = importedComponents;
			}

			callback(components);
			return this;
		}

		private Container importedComponents;
		private Callback componentsAvailable;
		private readonly object syncRoot = new object();
	}

	/// <summary>
	/// Shortcuts that take one typed component or service out of the Container.
	/// </summary>
	public static class ImportsExtensions
	{
		[System.Diagnostics.DebuggerNonUserCode]
		public static void UseComponent<TComponent>(this Imports imports, Action<TComponent> componentUsageDelegate)
			where TComponent: class
		{
			PriroraAssert.Assert(imports != null, "imports is null");
			PriroraAssert.Assert(componentUsageDelegate != null, "componentUsageDelegate is null");

			imports.Call(
				delegate(Container container)
				{
					componentUsageDelegate(container.Get<TComponent>());
				});
		}

		/// <summary>
		/// Returns default(TResult) when the components are not yet available. For a reference or
		/// nullable TResult, that cannot be told apart from a delegate that returned default.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		public static TResult UseComponent<TComponent, TResult>(this Imports imports, Func<TComponent, TResult> componentUsageDelegate)
			where TComponent: class
		{
			PriroraAssert.Assert(imports != null, "imports is null");
			PriroraAssert.Assert(componentUsageDelegate != null, "componentUsageDelegate is null");

			TResult result = default(TResult);
			if (!imports.Call(
				delegate(Container container)
				{
					result = componentUsageDelegate(container.Get<TComponent>());
				}))
				return default(TResult);

			return result;
		}

		/// <summary>
		/// The returned task completes once CallWhenReady returns. If components are missing, the
		/// delegate is only queued, so completion of the task does not mean the delegate has run.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		public static System.Threading.Tasks.Task UseComponentAsync<TComponent>(this Imports imports, Action<TComponent> componentUsageDelegate)
			where TComponent: class
		{
			PriroraAssert.Assert(imports != null, "imports is null");
			PriroraAssert.Assert(componentUsageDelegate != null, "componentUsageDelegate is null");

			return System.Threading.Tasks.Task.Run(delegate
				{
					try
					{
						ThreadManager.AddAndSetDebugName("PRIRORA.RemotingFramework.ImportsExtensions.UseComponentAsync<TComponent>");
						imports.CallWhenReady(delegate (Container container) { componentUsageDelegate(container.Get<TComponent>()); });
					}
					catch (Exception)
					{
						// Exceptions are swallowed unless the process is configured to terminate
						// on them. In that case the rethrow faults the returned task.
						if (ProcessUtil.UnhandledExceptionsTerminateProcess)
							throw;
					}
					finally
					{
						ThreadManager.ClearDebugName();
					}
				});
		}

		/// <summary>
		/// Looks up the IAccessesService wrapper for TService in the Container and lets it invoke
		/// the delegate. Nothing happens if the components are not yet stored.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		public static void AccessService<TService>(this Imports imports, Action<TService> serviceAccessDelegate)
			where TService: class
		{
			PriroraAssert.Assert(imports != null, "imports is null");
			PriroraAssert.Assert(serviceAccessDelegate != null, "serviceAccessDelegate is null");

			imports.Call(
				delegate(Container container)
				{
					container.Get<IAccessesService<TService>>().AccessService(serviceAccessDelegate);
				});
		}

		[System.Diagnostics.DebuggerNonUserCode]
		public static TResult AccessService<TService, TResult>(this Imports imports, Func<TService, TResult> serviceAccessDelegate)
			where TService: class
		{
			PriroraAssert.Assert(imports != null, "imports is null");
			PriroraAssert.Assert(serviceAccessDelegate != null, "serviceAccessDelegate is null");

			TResult result = default(TResult);
			if (!imports.Call(
				delegate(Container container)
				{
					// The result is captured in the closure variable, because Call only reports
					// whether the callback ran.
					container.Get<IAccessesService<TService>>().AccessService(delegate(TService serviceComponent) { return result = serviceAccessDelegate(serviceComponent); });
				}))
				return default(TResult);

			return result;
		}

		/// <summary>
		/// Same deferral and exception rules as UseComponentAsync, but goes through the service
		/// accessor.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		public static System.Threading.Tasks.Task AccessServiceAsync<TService>(this Imports imports, Action<TService> serviceAccessDelegate)
			where TService: class
		{
			PriroraAssert.Assert(imports != null, "imports is null");
			PriroraAssert.Assert(serviceAccessDelegate != null, "serviceAccessDelegate is null");

			return System.Threading.Tasks.Task.Run(delegate
				{
					try
					{
						ThreadManager.AddAndSetDebugName("PRIRORA.RemotingFramework.ImportsExtensions.AccessServiceAsync<TService>");
						imports.CallWhenReady(delegate(Container container)
							{ container.Get<IAccessesService<TService>>().AccessService(serviceAccessDelegate); });
					}
					catch (Exception)
					{
						if (ProcessUtil.UnhandledExceptionsTerminateProcess)
							throw;
					}
					finally
					{
						ThreadManager.ClearDebugName();
					}
				});
		}
	}
}
