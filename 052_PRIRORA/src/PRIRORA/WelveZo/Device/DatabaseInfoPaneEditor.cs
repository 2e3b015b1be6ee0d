/*
 * Keeps a lock-guarded map from component id to device component, fills it once, checks each
 * component against the negotiated comms contract and routes incoming parameter states to the
 * matching components. DisconnectControl stores the components, hands each the shared context and
 * then validates them. Validation runs again on every agreement status change, and it does nothing
 * unless the status is Agreed. Disposal disposes every held component and detaches from the
 * negotiator.
 */
using DanteFacade;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.WelveZo.Device
{
	/// <summary>
	/// Encapsulates mappings from <see cref="ComponentId"/> to <see cref="PriroraConMonDeviceComponent"/>.
	/// </summary>
	internal sealed class DatabaseInfoPaneEditor : ActivityAttributePaneEditor, ILooksUpComponents
	{
		#region Interface

		#region ILooksUpComponents Members

		public bool IsComposed
		{
			get
			{
				lock (components)
				{
					// Composing with an empty dictionary leaves this false, so a later
					// DisconnectControl call is still accepted.
					return components.Count != 0;
				}
			}
		}

		public Dictionary<ComponentId, PriroraConMonDeviceComponent> ComponentsById
		{
			get
			{
				lock (components)
				{
					// The copy is taken under the lock, so callers can enumerate it while the map
					// changes; the component instances themselves are shared, not copied.
					return new Dictionary<ComponentId, PriroraConMonDeviceComponent>(components);
				}
			}
		}

		/// <summary>
		/// This is null until a validation pass runs with an agreed contract.
		/// </summary>
		public Version? ValidatedDeviceContractVersion
		{
			get
			{
				return validatedDeviceContractVersion;
			}
			private set
			{
				validatedDeviceContractVersion = value;
			}
		}

		public PriroraConMonDeviceComponent GetComponent(ComponentId componentId)
		{
			lock (components)
			{
				// An unknown id yields null instead of throwing, which lets ResolveActivity skip
				// states for components it does not hold.
				return components.TryGetValueOrDefault(componentId, null);
			}
		}

		#endregion

		/// <summary>
		/// Initialises the <see cref="DatabaseInfoPaneEditor"/>.
		/// </summary>
		public DatabaseInfoPaneEditor(SolutionEventArgsPaneEditor componentContext, INegotiatesCommsContract contractNegotiator)
		{
			PriroraAssert.Assert(componentContext != null);
			PriroraAssert.Assert(contractNegotiator != null);

			this.componentContext = componentContext;
			this.contractNegotiator = contractNegotiator;
			// This subscription is what re-runs validation when the contract is agreed after
			// composition; CopyEditor removes it.
			this.contractNegotiator.AgreementStatusChanged += OnAgreementStatusChanged;
		}

		/// <summary>
		/// Composes the <see cref="DatabaseInfoPaneEditor"/>. The <see cref="DatabaseInfoPaneEditor"/> will
		/// then Dispose the supplied <see cref="PriroraConMonDeviceComponent"/> instance during the 
		/// <see cref="DatabaseInfoPaneEditor"/>'s Dispose.
		/// </summary>
		public void DisconnectControl(Dictionary<ComponentId, PriroraConMonDeviceComponent> componentsToAdd)
		{
			PriroraAssert.Assert(componentsToAdd != null);
			PriroraAssert.Assert(PriroraAssert.ForAll(componentsToAdd, pair => pair.Value != null));

			// This allows one composition only; a second call while components are held throws.
			if (IsComposed)
				throw new InvalidOperationException("Composition has already taken place.");

			lock (components)
			{
				foreach (KeyValuePair<ComponentId, PriroraConMonDeviceComponent> keyValuePair in componentsToAdd)
				{
					PriroraConMonDeviceComponent component = keyValuePair.Value;

					components[keyValuePair.Key] = component;

					component.AllocateEditor(componentContext);
				}

				// This is called while the lock is held, and ValidateComponents takes the same
				// lock again, which the monitor allows on the same thread.
				ValidateComponents();
			}
		}

		#endregion

		#region Implementation

		private void DisposeComponents()
		{
			lock (components)
			{
				foreach (PriroraConMonDeviceComponent component in components.Values)
				{
					component.Dispose();
				}

				components.Clear();
			}
		}

		private void ValidateComponents()
		{
			ContractValidator validator = new ContractValidator();

			// Without an agreed contract, the validity flags and version are left unchanged, and
			// validation waits for the next status change event.
			if (contractNegotiator.AgreementStatus != AgreementStatus.Agreed)
				return;

			validator.contract = contractNegotiator.Contract;

			PriroraAssert.Assert(validator.contract != null);

			ValidatedDeviceContractVersion = validator.contract.DeviceContractVersion;

			lock (components)
			{
				// GroupBy splits the components by the result of IsValid, and each component takes
				// its group's key. For example, if two components resolve to true and one to
				// false, the two get true and the one gets false.
				foreach (var group in components.Values.GroupBy(validator.IsValid))
				{
					bool validated = group.Key;

					foreach (PriroraConMonDeviceComponent component in group)
					{
						component.IsContractuallyValid = validated;
					}
				}
			}
		}

		/// <summary>
		/// Receives the supplied <paramref name="states"/>.
		/// </summary>
		public void ResolveActivity(ParameterStateCollection[] states, bool receivedFlag)
		{
			PriroraAssert.Assert(states != null);

			// A state whose id is not composed pairs with a null component here and is skipped
			// below.
			List<KeyValuePair<PriroraConMonDeviceComponent, ParameterData>> valuesList = PaneTreePaneEditor.ConnectDevice(states)
				.Select(ResolveComponent)
				.ToList();

			int currentThreadId = Thread.CurrentThread.ManagedThreadId;

			foreach (var nextComponent in valuesList.Select(pair => pair.Key).WhereNotNull())
			{
				// Every matched component is marked with the calling thread before any state is
				// applied, so all of them carry the mark while the others in the batch update.
				nextComponent.SetReceivedStateDependencyThread(currentThreadId);
			}

			foreach (var keyValuePair in valuesList)
			{
				PriroraConMonDeviceComponent component = keyValuePair.Key;

				if (component == null)
				{
					continue;
				}

				component.ResolveActivity(keyValuePair.Value, receivedFlag);
			}

			// The marks are cleared only once every state in the batch has been applied.
			foreach (var nextComponent in valuesList.Select(pair => pair.Key).WhereNotNull())
			{
				nextComponent.SetReceivedStateDependencyThread(null);
			}
		}

		private void OnAgreementStatusChanged(object sender, EventArgs e)
		{
			ValidateComponents();
		}

		protected override void CopyEditor(bool disposing)
		{
			try
			{
				if (disposing)
				{
					DisposeComponents();
					componentContext = null;
					contractNegotiator.AgreementStatusChanged -= OnAgreementStatusChanged;
					contractNegotiator = null;
				}
			}
			finally
			{
				// The base cleanup runs in finally, so it still happens if disposing a component
				// throws.
				base.CopyEditor(disposing);
			}
		}

		private KeyValuePair<PriroraConMonDeviceComponent, ParameterData> ResolveComponent(KeyValuePair<ComponentId, ParameterData> pair)
		{
			return new KeyValuePair<PriroraConMonDeviceComponent, ParameterData>(GetComponent(pair.Key), pair.Value);
		}

		#endregion

		#region Fields

		private readonly Dictionary<ComponentId, PriroraConMonDeviceComponent> components = new Dictionary<ComponentId, PriroraConMonDeviceComponent>();
		private SolutionEventArgsPaneEditor componentContext;
		private INegotiatesCommsContract contractNegotiator;
		private Version? validatedDeviceContractVersion;

		#endregion

		private sealed class ContractValidator
		{
			public CommsContract contract;
			internal bool IsValid(PriroraConMonDeviceComponent component)
			{
				// A null result means the history gives no answer for this contract version, and
				// IsValid treats that as valid.
				bool? validated = component.VersionedActionHistory.ResolveVersion(this.contract.DeviceContractVersion);
				if (!validated.HasValue)
				{
					return true;
				}
				return validated.Value;
			}
		}
	}
}
