/*
 * Builds the input-only or output-only view of a local slot. It holds the slot's DomainViewModel
 * as parent and one management view model per Io sub-domain of the chosen direction. Its display
 * name is fixed when it is constructed.
 */
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.IONet.ViewModels.Locals
{
	public sealed class LocalDeviceIoViewModel : DeviceIoViewModelBase
	{
		private readonly string name;

		private LocalDeviceIoViewModel(Slot slotDomain, RoutingAssignerArgs.IoStyle ioStyle) {
			PriroraAssert.Assert(slotDomain != null, "slotDomain is null");
			AddChildren(ParentDomain = new DomainViewModel(slotDomain));
			// Example: with two Input sub-domains and one Output, IoStyle.Input yields two items.
			// Cast<Io> throws if any sub-domain is not an Io.
			AddChildren(RoutableDomains = slotDomain.SubDomains.Cast<Io>().Where(i => i.IOStyle == ioStyle).Select(io => new IoManagementDomainViewModel(io, null)).BuildReadOnlyObservableCollection());
			name = DetermineName(slotDomain);
		}

		public override string Name => name;

		internal static LocalDeviceIoViewModel CreateForRoutableLocalDevice(Slot slotDomain, RoutingAssignerArgs.IoStyle ioStyle) {
			PriroraAssert.Assert(slotDomain != null, "slotDomain is null");
			// None is asserted against because it would match no Io of a routable direction.
			PriroraAssert.Assert(ioStyle != RoutingAssignerArgs.IoStyle.None, "ioStyle is IoStyle.None");
			return new LocalDeviceIoViewModel(slotDomain, ioStyle);
		}

		/// <summary>
		/// Uses the first sub-domain's carried signals when it is an Io. Otherwise it uses the
		/// slot's name.
		/// </summary>
		private string DetermineName(Slot slotDomain) => slotDomain.SubDomains.FirstOrDefault() is Io io ? io.CarriedSignals.ToDescription() : slotDomain.Name;
	}
}
