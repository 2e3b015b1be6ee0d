/*
 * Gives macro parameters the ownership contexts of those Dante IO items on the driver whose
 * ownership domain matches domainId, which defaults to the analogue input channel domain.
 */
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace SB_16_12.Driver
{
	internal static class OwnershipMacroExtensions
    {
		public static void RegisterDomainOwnershipContexts(this SB_16_12_A_DeviceDriver device, OwnershipMacroDeviceParameter[] macroParameters, PRIRORA.WelveZo.Ownership.DomainId domainId = PRIRORA.WelveZo.Ownership.DomainId.AnalogueInputChannel)
		{
			// Matching items that do not implement IOwnable are dropped by OfType.
			IOwnershipContext[] contexts = (from x in device.DanteDeviceIO.Where((DanteDeviceIO x) =>
			{
				PRIRORA.WelveZo.Ownership.DomainId? ownershipDomainId = x.OwnershipDomainId;
				// Items with no ownership domain never match.
				if (ownershipDomainId == null)
				{
					return false;
				}
				return ownershipDomainId.GetValueOrDefault() == domainId;
			}).OfType<IOwnable>()
							  select x.OwnershipContext).ToArray<IOwnershipContext>();
			OwnershipMacroDeviceParameter[] parameters = macroParameters;
			// Every parameter gets the same array, even an empty one.
			for (int i = 0; i < parameters.Length; i++)
			{
				parameters[i].RegisterOwnershipContexts(contexts);
			}
		}
    }
}
