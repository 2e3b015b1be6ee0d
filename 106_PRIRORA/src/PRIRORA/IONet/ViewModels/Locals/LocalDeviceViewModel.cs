/*
 * Builds the view model for a device in a local slot. It holds the slot's DomainViewModel, a
 * Classification made from the given string, and Inputs and Outputs collections. Each collection
 * holds exactly one LocalDeviceIoViewModel, one filtered to Input and one to Output. All of these
 * are registered through AddChildren.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using IODevice = PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using System.Collections.Generic;

namespace PRIRORA.IONet.ViewModels.Locals
{
	public sealed class LocalDeviceViewModel : DeviceViewModelBase<LocalDeviceIoViewModel>
	{
		private IODevice.Classification classification;

		public LocalDeviceViewModel(Slot slotDomain, string classification) {
			PriroraAssert.Assert(slotDomain != null);
			AddChildren(DeviceDomain = new DomainViewModel(slotDomain));
			// The classification text is wrapped with false as its second argument.
			Classification = new IODevice.Classification(classification, false);
			InitializeIoCollections(slotDomain);
		}

		private void InitializeIoCollections(Slot slotDomain) {
			PriroraAssert.Assert(slotDomain != null);
			var inputsVm = LocalDeviceIoViewModel.CreateForRoutableLocalDevice(slotDomain, RoutingAssignerArgs.IoStyle.Input);
			var outputsVm = LocalDeviceIoViewModel.CreateForRoutableLocalDevice(slotDomain, RoutingAssignerArgs.IoStyle.Output);

			// Each list has a single element: one view covering all sub-domains of that direction.
			AddChildren(Inputs = new List<LocalDeviceIoViewModel> { inputsVm }.BuildReadOnlyObservableCollection());
			AddChildren(Outputs = new List<LocalDeviceIoViewModel> { outputsVm }.BuildReadOnlyObservableCollection());
		}

		public IODevice.Classification Classification
		{
			get => classification;
			private set
			{
				// Raises PropertyChanged on every assignment, with no equality check.
				classification = value;
				OnPropertyChanged(nameof(Classification));
			}
		}
	}
}
