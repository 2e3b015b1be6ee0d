using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Ownership;

namespace DanteStageBox.Driver
{
	static class OwnershipExtensions
	{
		/// <summary>
		/// Collects the ownership contexts of channels whose ownership domain equals domainId,
		/// which defaults to AnalogueInputChannel. The same set is registered with every ownership parameter,
		/// and channels without a domain are skipped.
		/// </summary>
		public static void RegisterOwnedContexts(this UncompensatedDeviceDriverBase driver, OwnershipMacroDeviceParameter[] ownershipParameters, DomainId domainId = DomainId.AnalogueInputChannel)
		{
			var ownernshipDomainId = domainId;
			var ownedItems = driver.DanteDeviceIO
				.Where(device => device.OwnershipDomainId.HasValue && device.OwnershipDomainId.Value == ownernshipDomainId)
				.OfType<IOwnable>()
				.Select(relevantOwnershipContexts => relevantOwnershipContexts.OwnershipContext).ToArray();
			foreach (var ownershipControlParameter in ownershipParameters)
				ownershipControlParameter.RegisterOwnershipContexts(ownedItems);
		}
	}
}
